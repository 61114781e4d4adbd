/*
 * Returns false for null or non-IEdible items; otherwise returns the item's IsEdible flag.
 */
namespace DravoVik.Eating
{    
    public class EdibleUtil
    {
        public static bool IsEdible(object item)
        {
            return item is IEdible && (item as IEdible).IsEdible;
        }
    }
}
