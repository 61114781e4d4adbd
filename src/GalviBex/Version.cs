/*
 * Exposes a fixed integer version number, currently 4, as Version.Current.
 */
namespace GalviBex
{
    public static class Version
    {
        public static int Current => 4;
    }
}
