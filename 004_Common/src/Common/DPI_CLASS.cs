/*
 * Pairs two one-byte x and y values, each 0–255.
 */
namespace Common
{
    public struct DPI_CLASS
    {
        public byte dpi_x;
        public byte dpi_y;
    }
}
