using System.Drawing;

namespace Common
{
    /// <summary>
    /// The controls' own bitmaps, embedded from Image/ (blank placeholders stand in for the art).
    /// </summary>
    internal static class Resource1
    {
        internal static Bitmap ADComBoxNoraml { get { return ImageObject.GetResBitmap("Common.Image.ADComBoxNoraml.png"); } }
        internal static Bitmap ADComBoxHover { get { return ImageObject.GetResBitmap("Common.Image.ADComBoxHover.png"); } }
        internal static Bitmap BtnComboBoxDark { get { return ImageObject.GetResBitmap("DorrilioCtrl.Image.BtnComboBoxDark.png"); } }
        internal static Bitmap BtnComboBoxLight { get { return ImageObject.GetResBitmap("DorrilioCtrl.Image.BtnComboBoxLight.png"); } }
    }
}
