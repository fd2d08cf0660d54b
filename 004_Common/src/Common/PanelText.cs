/*
 * A Panel that paints its own blue text, either centred as a title or laid out as a body of text.
 * Setting MessageText invalidates the control, and OnPaint then calls DrawMessageText before the
 * base painting. In title mode the text is measured with the control's Font and centred on the
 * panel. Otherwise it is wrapped into an inset rectangle, using a 9-point font that is created for
 * each paint and disposed afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    public class PanelText : Panel
    {
        
        /// <summary>
        /// 矩形区域内容
        /// </summary>
        private RectangleF MessageTextRect;

        private string _messageText;

        public string MessageText
        {
            get => _messageText;
            // Invalidate queues a repaint, so new text appears without the caller refreshing the
            // panel.
            set { _messageText = value; Invalidate(); }
        }

        private bool _isTitle;

        public bool isTitle
        {
            get => _isTitle;
            // There is no Invalidate here, so a change of mode shows only at the next repaint.
            set => _isTitle = value;
        }

        public PanelText()
        {
            SetStyles();
        }
        /// <summary>
        /// 私有方法，设置控件的属性
        /// </summary>
        private void SetStyles()
        {
            // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer together make the control
            // paint itself into a buffer, which avoids flicker. ResizeRedraw repaints the whole
            // panel on resize, and that is needed because both layouts depend on Width and Height.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            UpdateStyles();
        }
        /// <summary>
        /// 重绘控件表面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The text is drawn before base.OnPaint, so Paint event handlers draw on top of it.
            DrawMessageText(e.Graphics, e);

            base.OnPaint(e);

        }

        /// <summary>
        /// 绘制内容，标题时居中显示
        /// </summary>
        /// <param name="g"></param>
        /// <param name="pe"></param>
        private void DrawMessageText(Graphics g, PaintEventArgs pe)
        {
            SizeF size;
            PointF point;
            System.Drawing.Font messageFont;
            if (isTitle)
            {
                 size = pe.Graphics.MeasureString(MessageText, Font);
                 // Width/2 and Height/2 use integer division. For a 201x40 panel and an 80x16
                 // measured string, the point is (100-40, 20-8) = (60, 12).
                 point = new PointF((Width / 2) - (size.Width / 2), (Height / 2) - (size.Height / 2));
                 MessageTextRect = new RectangleF(point.X, point.Y, size.Width, size.Height);
                messageFont = Font;
            }
            else
            {
                size = pe.Graphics.MeasureString(MessageText, Font);
                // The rectangle starts 20 px from the left and runs to the right edge. It leaves
                // 10 px at the top and bottom. For a 200x60 panel it is (20, 10, 180, 40).
                MessageTextRect = new RectangleF(20, 10, Width-20, Height-20);
                // This font belongs to this method and is disposed below. The title branch borrows
                // the control's own Font instead.
                messageFont = new System.Drawing.Font("微软雅黑", 9);
            }

            using (StringFormat drawFormat = new StringFormat())
            {

                // NoClip lets glyphs spill past the rectangle. EllipsisWord cuts overflowing text
                // at a word boundary and adds an ellipsis.
                drawFormat.FormatFlags = StringFormatFlags.NoClip;
                drawFormat.Trimming = StringTrimming.EllipsisWord; 
                g.DrawString(MessageText, messageFont, Brushes.Blue, MessageTextRect, drawFormat);
            }
            // Only the font created in the non-title branch is disposed. Disposing the control's
            // Font would break later paints.
            if (!isTitle)
                messageFont.Dispose();
        }
    }
}
