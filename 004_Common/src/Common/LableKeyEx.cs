/*
 * A transparent-background Label that, on each paint, strokes two red rounded outlines and then
 * lets the base Label draw its text over them. Its helpers build rounded paths and can clip the
 * control's Region to a rounded rectangle or to an eight-point closed curve.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Common
{
   public class LableKeyEx:Label
    {
        public LableKeyEx()
        {
            this.BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            // Both paths are disposed after drawing. DrawRoundRect treats width and height as
            // right and bottom edges, so on a 100x40 label the outer outline spans 0..99 by 0..39
            // with 15-pixel corner arcs, and the inner one spans 10..90 by 0..30 with 13-pixel
            // arcs.
            using (Pen pen = new Pen(Color.Red))
            using (GraphicsPath outer = DrawRoundRect(0, 0, Width - 1, Height - 1, 15), inner = DrawRoundRect(10, 0, Width - 10, Height - 10, 13))
            {
                g.DrawPath(pen, outer);
                g.DrawPath(pen, inner);
            }
            base.OnPaint(e);
        }


        /// <summary>
        /// 绘制圆角矩形
        /// </summary>
        public GraphicsPath DrawRoundRect(int x, int y, int width, int height, int arcWidth)
        {
            // arcWidth is the corner diameter, and the right and bottom arcs start at width -
            // arcWidth and height - arcWidth. The path therefore ends at those coordinates, not at
            // x + width.
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(x, y, arcWidth, arcWidth, 180, 90);//左上
            gp.AddArc(width - arcWidth, y, arcWidth, arcWidth, 270, 90);//右上
            gp.AddArc(width - arcWidth, height - arcWidth, arcWidth, arcWidth, 0, 90);//右下
            gp.AddArc(x, height - arcWidth, arcWidth, arcWidth, 90, 90);//左下
            gp.CloseAllFigures();

            return gp;
        }

        // 设置窗体区域，产生圆角效果
        public void SetWindowRegion(int width, int height)
        {
            GraphicsPath FormPath = new GraphicsPath();
            Rectangle rect = new Rectangle(0, 0, width, height);
            // The 8 passed here is used as the arc diameter, which gives corners of radius 4.
            FormPath = GetRoundedRectPath(rect, 8);
            this.Region = new Region(FormPath);
        }


        private GraphicsPath GetRoundedRectPath(Rectangle rect, int radius)
        {
            int diameter = radius;
            Rectangle arcRect = new Rectangle(rect.Location, new Size(diameter, diameter));
            GraphicsPath path = new GraphicsPath();
            // 左上角圆角 
            path.AddArc(arcRect, 180, 90);
            // 右上角圆角 
            arcRect.X = rect.Right - diameter;
            path.AddArc(arcRect, 270, 90);
            // 右下角圆角 
            arcRect.Y = rect.Bottom - diameter;
            path.AddArc(arcRect, 0, 90);
            // 左下角圆角 
            arcRect.X = rect.Left;
            path.AddArc(arcRect, 90, 90);
            path.CloseFigure();
            return path;
        }

        private void Type(Control sender, int p_1, double p_2)
        {
            GraphicsPath form = new GraphicsPath();
            // Each corner is cut by Width/p_1 and Height/p_1 using integer division. A 100x40
            // control with p_1 = 4 gives the points (0,10), (25,0), (75,0), (100,10), (100,30),
            // (75,40), (25,40) and (0,30), joined by a closed curve of tension p_2. A p_1 of 0
            // throws DivideByZeroException.
            form.AddClosedCurve(new Point[8]{
                                new Point(0,sender.Height/p_1),     //1
                                new Point(sender.Width/p_1,0),      //2
                                new Point(sender.Width - sender.Width/p_1 ,0), //3
                                new Point(sender.Width,sender.Height/p_1),     //4
                                new Point(sender.Width,sender.Height - sender.Height/p_1), //5
                                new Point(sender.Width - sender.Width/p_1 , sender.Height),//6
                                new Point(sender.Width/p_1,sender.Height),                 //7
                                new Point(0,sender.Height - sender.Height/p_1)}, (float)p_2);            //8

            sender.Region = new Region(form);
        }
    }
}
