using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// A picture button: shows NormalImage, HoverImage while hovered and DownImage while pressed
    /// (the swap of PictureBoxEx), with its Text drawn centred over the image.
    /// </summary>
    public class ImageButton : PictureBoxEx
    {
        public int action;
        public string DefaultName;
        public int DefaultValue;
        public byte flag;
        public byte id;
        public byte temptag;
        public int value;

        public DialogResult DialogResult { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (DownImage != null)
                Image = DownImage;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Image = HoverImage ?? NormalImage;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            TextRenderer.DrawText(pe.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
