/*
 * Extension helpers that reach an Alignable or an anchor from any object through IAlignable,
 * returning null when it doesn't implement it.
 */
using System;

namespace DravoVik.Core
{
    public static class AlignableUtil
    {
        public static AlignableAnchor GetAnchor(this object item, Type anchorType)
        {
            var alignable = GetAlignable(item);
            return alignable ? alignable.GetAnchor(anchorType) : null;
        }

        public static Alignable GetAlignable(this object item)
        {
            return item is IAlignable ? (item as IAlignable).Alignable : null;
        }
    }
}
