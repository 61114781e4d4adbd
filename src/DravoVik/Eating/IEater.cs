using DravoVik.Proximity;
using TalsaVio.Depth;

namespace DravoVik.Eating
{
    /// <summary>
    /// A mouth that takes food; an EaterMap keeps it by its position.
    /// </summary>
    public interface IEater : IProximityPoint
    {
        Layer MouthLayer { get; }

        Layer SplatLayer { get; }

        void Eat(IEdible edible);
    }
}
