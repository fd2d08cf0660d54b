/*
 * A Label that paints only in WM_PAINT with optimized double buffering and accepts a transparent
 * BackColor. It also adds the WS_EX_TRANSPARENT extended style, so windows beneath it are painted
 * first.
 */
using System.Windows.Forms;

namespace Common
{
    //不覆盖背景
    public class LabelEx : Label
    {
        public LabelEx()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // UpdateStyles pushes the style bits set above to the control at once.
            UpdateStyles();
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20; //   WS_EX_TRANSPARENT 
                return cp;
            }
        }

    }


}
