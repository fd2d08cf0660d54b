/*
 * A ProgressBar that paints itself. It draws a half-transparent white background, then an optional
 * 1 px border in BoxColor when IsDraw is true. It then draws a half-transparent red bar whose
 * length follows Value divided by Maximum. The constructor turns on user painting and double
 * buffering and gives the control a transparent back colour.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Common
{
   public class ProgressBarEx:ProgressBar
    {
        public int ValueEx = 0;
        [
      Category("Appearance"),
      Description("cplor to show when the button is hovered over.")
      ]
        private bool isDraw;
        [
Category("Appearance"),
Description("cplor to show when the button is hovered over.")
]
        private Color _color;
        [
  Category("Appearance"),
  Description("cplor to show when the button is hovered over.")
  ]
        private Color _boxColor;
        public bool IsDraw
        {
            get { return isDraw; }

            set { isDraw = value; }

        }

        public Color Color
        {
            get { return _color; }

            set
            {
                _color = value;
            }
        }
        public Color BoxColor
        {
            get { return _boxColor; }

            set
            {
                _boxColor = value;
            }
        }
        public ProgressBarEx()
        {
            this.SetStyle(ControlStyles.UserPaint, true); 
            //开启双缓冲以提高性能并防止闪烁.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            //使用Transparent
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            //指定Transparent颜色
            this.BackColor = Color.Transparent;

        }
        protected override void OnPaint(PaintEventArgs e)
        {
            //计算显示进度的矩形的大小
            Rectangle rec =new Rectangle(0, 0, this.Width+1, this.Height);
            // Alpha 128 makes the background about half opaque, so the parent shows through the
            // transparent control.
            SolidBrush s = new SolidBrush(Color.FromArgb(128, Color.White));
            //画滚动条底色
            e.Graphics.FillRectangle(s, 1, 2, this.Width, this.Height);
            s.Dispose();
            if (isDraw)
            {
                // With a 1 px pen, a rectangle of Width-1 by Height-2 lands the border on the last
                // column, so the outline spans the full width.
                Rectangle rec2 = new Rectangle(0, 0, this.Width-1, this.Height-2);

                Pen p = new Pen(BoxColor, 1);

                e.Graphics.DrawRectangle(p, rec2);
                p.Dispose();
            }
            //计算value所占区域长度
            rec.Width = (int)(rec.Width * ((double)Value / Maximum)) - 4;


            // A new brush is created and disposed on each paint.
            SolidBrush drawBrush = new SolidBrush(Color.FromArgb(128, Color.Red));
            // The fill width is Width+1 scaled by Value/Maximum, minus 4, plus 8. At Width 200,
            // Value 50 and Maximum 100, that gives (int)(100.5) - 4 + 8 = 104 px from x 1. At
            // Value 0 a 4 px stub is still drawn, and at full value the bar runs past the right
            // edge.
            e.Graphics.FillRectangle(drawBrush, 1, 2, rec.Width + 8, rec.Height);
            drawBrush.Dispose();

                // With UserPaint on, base.OnPaint raises the Paint event after the custom drawing,
                // so handlers paint over the bar.
                base.OnPaint(e);
        }
    }
}
