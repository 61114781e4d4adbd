/*
 * Declares a callback that is handed an eater and the edible it ate.
 */
namespace DravoVik.Eating
{
    public interface IEatObserver
    {
        void OnDidEat(IEater eater, IEdible edible);
    }
}
