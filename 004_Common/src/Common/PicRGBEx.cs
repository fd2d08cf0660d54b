/*
 * A PictureBox that behaves like an image button. On mouse enter it shows a tooltip, swaps in
 * HoverImage and applies HoverBackColor. On mouse leave it restores NormalImage and
 * LeaveBackColor. Setting NormalImage also displays it at once. When IsSmall is true, OnPaint
 * draws a white frame inside the control's edges before the normal image painting.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Common
{
    public class PicRGBEx : PictureBox
    {
        /// <summary>
        /// A single ToolTip is kept for the control's lifetime and reconfigured on each mouse
        /// enter.
        /// </summary>
        private ToolTip _toolTip = new ToolTip();
        private Image _HoverImage;
        private Image _DownImage;
        private Image _NormalImage;
        private Color _HoverBackColor;
        private Color _LeaveBackColor;
        private bool _isSmall;
        private string _toolTipText;

        
        [
        Category("Appearance"),
        Description("Image to show when the button is hovered over.")
        ]
        public Image HoverImage
        {
            get { return _HoverImage; }

            set { _HoverImage = value; }

        }

        [
        Category("Appearance"),
        Description("Image to show when the button is depressed.")
        ]
        public Image DownImage
        {
            get { return _DownImage; }

            set { _DownImage = value; }

        }

        [
        Category("Appearance"),
        Description("Image to show when the button is not in any other state.")
        ]
        public Image NormalImage
        {
            get { return _NormalImage; }

            set
            {
                // The value is stored first, so NormalImage keeps it for OnMouseLeave even if
                // assigning Image throws and the exception is swallowed.
                _NormalImage = value;
                try
                {
                    Image = value;
                }
                catch (Exception) { }
            }
        }
        public Color HoverBackColor
        {
            get { return _HoverBackColor; }

            set
            {
                _HoverBackColor = value;
            }
        }
        public Color LeaveBackColor
        {
            get { return _LeaveBackColor; }

            set
            {
                _LeaveBackColor = value;
            }
        }

        public bool IsSmall
        {
            get { return _isSmall; }

            set
            {
                _isSmall = value;
            }
        }
        [Description("当鼠标放在控件可见处的提示文本")]
        public string ToolTipText
        {
            get { return _toolTipText; }

            set { _toolTipText = value; }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            // ToolTipText starts as null, and null passes this test. Only an exactly empty string
            // skips the tooltip and the hover image.
            if (ToolTipText != string.Empty)
            {
                // The tooltip is deactivated and then re-activated with the current text, so each
                // enter starts from a fresh tooltip state.
                HideToolTip();
                ShowTooTip(ToolTipText);
                // The hover image is applied only inside the tooltip branch. A null HoverImage
                // blanks the picture until the mouse leaves.
                this.Image = _HoverImage;
            }
            // An unassigned Color is Empty, so the back colour changes only once HoverBackColor
            // has been set. Color.Transparent is not Empty.
            if (!HoverBackColor.IsEmpty)
            {
                this.BackColor = HoverBackColor;
            }

            base.OnMouseEnter(e);
        }

        private void ShowTooTip(string toolTipText)
        {
            _toolTip.Active = true;
            // ShowAlways lets the tip appear even when the owning form is not active.
            _toolTip.ShowAlways = true;
            _toolTip.SetToolTip(this, toolTipText);
        }
       
        private void HideToolTip()
        {
            _toolTip.Active = false;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // NormalImage is restored on every leave, whichever branch ran on enter.
            this.Image = _NormalImage;
            if (!LeaveBackColor.IsEmpty)
            {
                this.BackColor = LeaveBackColor;
            }
            base.OnMouseLeave(e);
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (IsSmall)
            {
                // The 2 px pen is centred on a rectangle from (1,1) sized Width-2 by Height-2. On
                // a 50x30 control the stroke covers x 0–2 and 48–50, and y 0–2 and 28–30, so it
                // lies along the edges.
                Pen p = new Pen(Color.White, 2);
                // The frame is drawn before base.OnPaint, so the image and any Paint handlers are
                // painted over it. It follows the control's edges, whatever part is repainted.
                pe.Graphics.DrawRectangle(p, 1, 1, Width - 2, Height - 2);
                p.Dispose();
            }
            base.OnPaint(pe);
        }
      

    }
}
