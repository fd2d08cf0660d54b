/*
 * A drop-down-list ComboBox that paints its closed face from two bitmaps. The dark one is used
 * normally and the light one while the mouse is over or pressing it, with the selected item's text
 * and gradient or border effects chosen by _state. Mouse handlers set _state and call Invalidate,
 * which also runs SetReion once to fill _path. OnSizeChanged and SetReion scale a 344 by 72
 * rectangle by control size over bitmap size into _ptArray, from which OnPaint derives its
 * highlight and shadow shapes. Drop-down rows are owner-drawn in black or firebrick, and Dispose
 * frees both bitmaps and _path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Common
{
    public class MyComboBox:System.Windows.Forms.ComboBox
    {
        private const int WS_VSCROLL = 0x200000;
        private const int Winding = 2;

        /// <summary>
        /// Corners of that rectangle scaled to the control. A 160x18 control over a 320x36 bitmap
        /// gives scales of 0.5 and 0.5, and points (0,0), (172,0), (172,36) and (0,36). It is built
        /// in SetReion and OnSizeChanged, and OnPaint needs it set.
        /// </summary>
        private Point[] _ptArray;
        private float _widthScale;
        private float _heightScale;
        /// <summary>
        /// Selects the paint case, and starts as MouseLeave.
        /// </summary>
        private State _state = State.MouseLeave;

        /// <summary>
        /// Public, so callers can swap the images. SetReion and OnSizeChanged reload both from
        /// embedded resource names when either is null.
        /// </summary>
        public Bitmap BtnNormalStateBgImg = Resource1.BtnComboBoxDark;
        public Bitmap BtnLightStateBgImg = Resource1.BtnComboBoxLight;

        private string strDarkImg = "DorrilioCtrl.Image.BtnComboBoxDark.png";
        private string strLightImg = "DorrilioCtrl.Image.BtnComboBoxLight.png";

        private readonly GraphicsPath _path = new GraphicsPath();
        /// <summary>
        /// Guards SetReion so _path is filled only on the first invalidation.
        /// </summary>
        private bool _mBIsFirstSetReion = true;

        public const int FormWidth = 160;
        public const int FormHeight = 18;
        //反锯齿半径
        private int _RgnRadius = 2;
        private int _RegionSpace = 0;

        public MyComboBox()
        {
            // DropDownList has no edit box, so with UserPaint the whole closed face comes from
            // OnPaint.
            DropDownStyle = ComboBoxStyle.DropDownList;

            try
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.ResizeRedraw, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            }
            catch
            {
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _state = State.MouseEnter;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _state = State.MouseLeave;
            this.Invalidate();
            base.OnMouseLeave(e);
        }



        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Presses without the left button return before base.OnMouseDown, so they neither
            // change the look nor raise MouseDown.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
                return;
            _state = State.MouseDown;
            this.Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release repaints, but only a left release switches to the MouseUp look.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _state = State.MouseUp;
            }
            
            this.Invalidate();
            base.OnMouseUp(e);
        }


        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Runs on every invalidation, but SetReion acts only the first time.
            SetReion();

            base.OnInvalidated(e);


        }

        public void SetReion()
        {
            if (_mBIsFirstSetReion)
            {
                float initWidth = this.Width;
                float initHeight = this.Height;
                if (BtnNormalStateBgImg == null || BtnLightStateBgImg == null)
                {
                    BtnNormalStateBgImg = (Bitmap)ImageObject.GetResBitmap(strDarkImg);
                    BtnLightStateBgImg = (Bitmap)ImageObject.GetResBitmap(strLightImg);
                }
                float originWidth = BtnNormalStateBgImg.Width;
                float originHeight = BtnNormalStateBgImg.Height;

                // Scale factors map bitmap pixels to control pixels, for example 160 / 320 = 0.5.
                double a1 = initWidth/ originWidth; ;
                double b1 = initHeight/ originHeight;
                _widthScale = (float)a1;
                _heightScale = (float)b1;

                _ptArray = new[]
                        {
                            new Point((int)(0* _widthScale), (int)(0* _heightScale)),
                            new Point((int)(344* _widthScale), (int)(0* _heightScale)),
                            new Point((int)(344* _widthScale), (int)(72* _heightScale)),
                            new Point((int)(0* _widthScale), (int)(72* _heightScale))
                        };

                _path.AddPolygon(_ptArray);
                _mBIsFirstSetReion = false;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            this.SuspendLayout();

            try
            {
                // Without the normal image nothing is drawn, and finally still resumes layout.
                if (BtnNormalStateBgImg == null) return;

                // A disabled control always paints as Disable. The state then stays until a mouse
                // event or a committed selection sets another.
                if (!this.Enabled)
                    _state = State.Disable;

                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
                // With the origin fixed at 0, this matches only a zero-size control.
                if (r == Rectangle.Empty) return;
                // The highlight and shadow shapes come from _ptArray with offsets 1 and 2, so they
                // follow the last size computed.
                GraphicsPath outRectangle = CalculateShape.GetOffSetGraphicsPath(1, _ptArray);
                LinearGradientBrush highlightBrush = new LinearGradientBrush(r,
                    Color.FromArgb(85, Color.LightBlue), Color.FromArgb(0, Color.White), LinearGradientMode.Vertical);

                GraphicsPath mShadow = CalculateShape.GetOffSetGraphicsPath(2, _ptArray);
                PathGradientBrush mShadowBrush = new PathGradientBrush(mShadow);

                mShadowBrush.CenterColor = ControlPaint.DarkDark(Color.LightBlue);
                // 定义边缘处的颜色。
                mShadowBrush.SurroundColors = new[] { Color.Gray };
                Pen p = new Pen(Color.LightBlue, 2);

                // Enter draws the light image, the text and a light-blue-to-clear vertical
                // highlight. Down draws the light image with a two-pixel light-blue border, and
                // Leave draws the normal image and text. Up draws the normal image, text and
                // highlight. Enable and Disable draw a gray-edged shadow fill under the normal
                // image. In each case the text is drawn after the image.
                switch (_state)
                {
                    case State.MouseEnter:
                        g.DrawImage(BtnLightStateBgImg, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        g.FillPath(highlightBrush, outRectangle);  //Highlight Color
                        break;

                    case State.MouseDown:
                        g.DrawImage(BtnLightStateBgImg, r);
                        g.DrawRectangle(p, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        break;


                    case State.MouseLeave:
                        g.DrawImage(BtnNormalStateBgImg, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        break;

                    case State.MouseUp:
                        g.DrawImage(BtnNormalStateBgImg, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        g.FillPath(highlightBrush, outRectangle);  //Highlight Color

                        break;

                    case State.Enable:
                        g.FillPath(mShadowBrush, mShadow);
                        g.DrawImage(BtnNormalStateBgImg, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        break;

                    case State.Disable:
                        g.FillPath(mShadowBrush, mShadow);
                        g.DrawImage(BtnNormalStateBgImg, r);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref g, ref r, this.ForeColor, this.RightToLeft);
                        }
                        break;
                }
                outRectangle.Dispose();
                highlightBrush.Dispose();
                mShadow.Dispose();
                mShadowBrush.Dispose();
                p.Dispose();
            }
            catch
            {

            }
            finally { this.ResumeLayout(false); }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {


            Rectangle rectangle = e.Bounds;

            // Index -1 comes for a position with no item, and every negative index is skipped.
            if (e.Index == -1)
                return;
            if (e.Index < 0)
                return;

            Rectangle rectangleLeftPart = rectangle;
            // The strip is widened two pixels to the left. Since the left part's Right is twice
            // Bounds.Left, a row with Bounds X 0 and Width 150 gets X = 0 + 0 - 2 = -2 and Width
            // 152.
            rectangleLeftPart.Width = rectangleLeftPart.Left;
            rectangle.X = rectangleLeftPart.Right - 2;
            rectangle.Width += 2;

            string text = Items[e.Index].ToString();

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            // The starting colour is replaced before each fill and text draw. Rows without focus
            // get a black fill and white text, and the focused row gets a firebrick fill and the
            // system highlight text colour, with the text centred horizontally.
            using (SolidBrush drawBrush = new SolidBrush(Color.FromArgb(0, 0, 64)))
            {
                //绘制项选中效果
                if ((e.State & DrawItemState.Focus) == 0)
                {
                    drawBrush.Color = Color.Black;
                    e.Graphics.FillRectangle(drawBrush, rectangle);
                    drawBrush.Color = Color.White;

                    e.Graphics.DrawString(text, this.Font, drawBrush, rectangle, format);
                }
                else
                {
                    drawBrush.Color = Color.Firebrick;
                    e.Graphics.FillRectangle(drawBrush, rectangle);
                    drawBrush.Color = SystemColors.HighlightText;
                    e.Graphics.DrawString(text, this.Font, drawBrush, rectangle, format);
                }
            }
            format.Dispose();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            // Recomputes the scales and _ptArray on every resize, unlike SetReion, so the paint
            // shapes track the current size.
            float initWidth = this.Width;
            float initHeight = this.Height;
            if (BtnNormalStateBgImg == null || BtnLightStateBgImg == null)
            {
                BtnNormalStateBgImg = (Bitmap)ImageObject.GetResBitmap(strDarkImg);
                BtnLightStateBgImg = (Bitmap)ImageObject.GetResBitmap(strLightImg);
            }
            float originWidth = BtnNormalStateBgImg.Width;
            float originHeight = BtnNormalStateBgImg.Height;

            double a1 = initWidth / originWidth; ;
            double b1 = initHeight / originHeight;
            _widthScale = (float)a1;
            _heightScale = (float)b1;
            _ptArray = new[]
                        {
                            new Point((int)(0* _widthScale), (int)(0* _heightScale)),
                            new Point((int)(344* _widthScale), (int)(0* _heightScale)),
                            new Point((int)(344* _widthScale), (int)(72* _heightScale)),
                            new Point((int)(0* _widthScale), (int)(72* _heightScale))
                        };
            // Base is called after the new points are in place, so handlers and the repaint that
            // follows use them.
            base.OnSizeChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The control owns both bitmaps and the path and releases them along with itself.
                BtnNormalStateBgImg.Dispose();
                BtnLightStateBgImg?.Dispose();
                _path.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {

            // After the user commits a choice, the face returns to the normal look.
            _state = State.MouseLeave;
            this.Invalidate();
            base.OnSelectionChangeCommitted(e);
        }

    }
}
