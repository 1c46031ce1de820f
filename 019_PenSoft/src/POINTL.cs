/*
 * Holds an x,y pair of 32-bit integers in public, writable fields.
 */
namespace PenSoft
{
    internal struct POINTL
    {
        /// <summary>
        /// Sets both coordinates; a default instance leaves both at zero.
        /// </summary>
        public POINTL(int xValue, int yValue)
        {
            x = xValue;
            y = yValue;
        }

        public int x;
        public int y;
    }
}
