using System;

namespace DravoVik.Core
{
    public class AlignableUtil
    {
        public static AlignableAnchor GetAnchor(object item, Type anchorType)
        {
            var alignable = GetAlignable(item);
            return alignable ? alignable.GetAnchor(anchorType) : null;
        }

        public static Alignable GetAlignable(object item)
        {
            // Null, or any item that is not IAlignable, yields null, so callers need no type
            // check.
            return item is IAlignable ? (item as IAlignable).Alignable : null;
        }
    }
}
