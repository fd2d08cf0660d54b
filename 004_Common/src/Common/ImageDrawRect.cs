/*
 * Each method moves a copy of the rectangle along one axis and shrinks it to the box's size on
 * that axis; the caller's Rectangle is a struct, so it is unchanged.
 */
using System.Drawing;

namespace Common
{
    /// <summary>
    /// Places a box of a measured size inside a rectangle by the parts of a ContentAlignment.
    /// </summary>
    public static class ImageDrawRect
    {
        public static Rectangle HAlignWithin(Size alignThis, Rectangle withinThis, ContentAlignment align)
        {
            // Example: width 100 and box width 40 give X + 60 for the Right flags, X + 30 for
            // Center and X unchanged for Left. A box wider than the rectangle gives a negative
            // offset.
            if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                withinThis.X += withinThis.Width - alignThis.Width;
            else if ((align & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                withinThis.X += (withinThis.Width - alignThis.Width) / 2;
            withinThis.Width = alignThis.Width;
            return withinThis;
        }

        public static Rectangle VAlignWithin(Size alignThis, Rectangle withinThis, ContentAlignment align)
        {
            // Same as HAlignWithin, on Y and Height.
            if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                withinThis.Y += withinThis.Height - alignThis.Height;
            else if ((align & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                withinThis.Y += (withinThis.Height - alignThis.Height) / 2;
            withinThis.Height = alignThis.Height;
            return withinThis;
        }
    }
}
