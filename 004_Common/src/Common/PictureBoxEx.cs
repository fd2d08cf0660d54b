/*
 * A PictureBox that acts as a hoverable image button. Entering shows a tooltip, swaps in
 * HoverImage and applies HoverBackColor when that colour has been set. Leaving restores
 * NormalImage and applies LeaveBackColor when that colour has been set. Assigning NormalImage also
 * puts it on screen straight away.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Common
{
    public class PictureBoxEx : PictureBox
    {
        /// <summary>
        /// One ToolTip instance serves this control and is reused on every mouse enter.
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
        Category ("Appearance"),
        Description( "Image to show when the button is hovered over.")
        ]
        public Image HoverImage
        {
            get { return _HoverImage; }

            set { _HoverImage = value; }

        }
        [
        Category( "Appearance"),
        Description( "Image to show when the button is depressed.")
        ]
        public Image DownImage
        {
            get { return _DownImage;}

            set { _DownImage = value;}

        }

        [
        Category( "Appearance"),
        Description( "Image to show when the button is not in any other state.")
        ]
        public Image NormalImage
        {
            get { return _NormalImage; }

            set
            {
                // The field is set before the Image assignment, so the leave handler still has the
                // image even when that assignment throws and the exception is ignored.
                _NormalImage = value;
                try
                {
                    Image = value;
                }
                catch(Exception){}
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
            // The default null ToolTipText is not equal to string.Empty. Only an empty string
            // suppresses both the tooltip and the hover image.
            if (ToolTipText!=string.Empty)
            {
                HideToolTip();
                ShowTooTip(ToolTipText);
                // If HoverImage was never set, this clears the displayed picture while the mouse
                // is over the control.
                this.Image = _HoverImage;
            }
            // Color.IsEmpty is true only for a Color that was never assigned. Any explicit colour,
            // Transparent included, is applied.
            if (!HoverBackColor.IsEmpty)
            {
                this.BackColor = HoverBackColor;
            }
          
            base.OnMouseEnter(e);
        }

        private void ShowTooTip(string toolTipText)
        {
            // Re-activating the tooltip undoes HideToolTip, and SetToolTip attaches the current
            // text to this control.
            _toolTip.Active = true;
            _toolTip.ShowAlways = true;
            _toolTip.SetToolTip(this, toolTipText);
        }

        private void HideToolTip()
        {
            _toolTip.Active = false;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // The picture goes back to NormalImage on every leave. With no NormalImage set, the
            // control ends up showing nothing.
            this.Image = _NormalImage;
            if (!LeaveBackColor.IsEmpty)
            {
                this.BackColor = LeaveBackColor;
            }
            base.OnMouseLeave(e);
        }
        
    }
}
