/*
 * A drop-down-list combo box that draws itself: a background bitmap chosen by the current mouse
 * state, optional gradient or border overlays, and the selected item's text through
 * StaticMethod.DrawComboBoxText. The mouse and selection overrides only set _state and call
 * Invalidate, and OnPaint reads _state to pick what to draw. _ptArray is a four-corner polygon
 * scaled from the control size to the bitmap size; it is rebuilt on every resize in OnSizeChanged
 * and once in SetReion on the first invalidation. OnPaint insets that polygon through
 * CalculateShape to get its gradient paths, so _ptArray must be set before the first paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// 类说明： 继承于ComboBox，实现自定义的样式
    /// </summary>
    public class AdComboxEx : ComboBox
    {
        private const int WS_VSCROLL = 0x00200000;
        private const int Winding = 0x02;
        public const int FormWidth = 160;
        public const int FormHeight =18;


        /// <summary>
        /// Corner points in control pixels, read by OnPaint for the offset gradient paths; replaced
        /// as a whole, never edited in place.
        /// </summary>
        private Point[] _ptArray;//保存下拉框的Shape
        /// <summary>
        /// Control size divided by background bitmap size. The polygon's 344 by 72 base corners are
        /// multiplied by these, so a 172-pixel-wide control with a 344-pixel-wide bitmap gives a
        /// scale of 0.5 and a right edge at 172.
        /// </summary>
        private float _widthScale;//宽度缩放倍数
        private float _heightScale;//高度缩放倍数

        /// <summary>
        /// Starts as MouseLeave so the first paint uses the normal bitmap.
        /// </summary>
        private State _state = State.MouseLeave;

        private string strDarkImg = "DorrilioCtrl.Image.BtnComboBoxDark.png";
        private string strLightImg = "DorrilioCtrl.Image.BtnComboBoxLight.png";
        /// <summary>
        /// Public and replaceable; when either bitmap is null, SetReion and OnSizeChanged reload
        /// both from embedded resources. Dispose disposes both.
        /// </summary>
        public Bitmap BtnNormalStateBgImg = Resource1.ADComBoxNoraml;
        public Bitmap BtnLightStateBgImg = Resource1.ADComBoxHover;

        /// <summary>
        /// Filled once by SetReion and otherwise only disposed; painting builds its own paths from
        /// _ptArray.
        /// </summary>
        private readonly GraphicsPath _path = new GraphicsPath();

        /// <summary>
        /// Makes SetReion do its work only on the first call, even though OnInvalidated calls it on
        /// every invalidation.
        /// </summary>
        private bool _mBIsFirstSetReion = true;
        private int _RgnRadius = 2;
        private int _RegionSpace = 0;

        public AdComboxEx()
        {
            // With DropDownList there is no editable text box, so the only text shown in the
            // closed box is what OnPaint draws for SelectedItem.
            this.DropDownStyle = ComboBoxStyle.DropDownList;

            try
            {
                // UserPaint routes drawing to OnPaint, the double-buffer styles keep repaints from
                // flickering, and ResizeRedraw repaints the whole control on every resize.
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            }
            catch
            {
				
            }
        }

        //鼠标进入
        protected override void OnMouseEnter(System.EventArgs e)
        {
            _state = State.MouseEnter;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        //鼠标离开
        protected override void OnMouseLeave(System.EventArgs e)
        {
            _state = State.MouseLeave;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        //鼠标按下
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Other buttons return before base.OnMouseDown, so they neither change the look nor
            // raise MouseDown.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
                return;
            _state = State.MouseDown;
            this.Invalidate();
            base.OnMouseDown(e);
        }

        //鼠标抬起
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The repaint and the base call happen for every button, but only a left-button
            // release moves the state to MouseUp.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _state = State.MouseUp;
            }
            this.Invalidate();
            base.OnMouseUp(e);
        }

        //捕获无效化
        protected override void OnInvalidated(System.Windows.Forms.InvalidateEventArgs e)
        {
            // Runs before base.OnInvalidated so the first invalidation builds _ptArray and _path
            // before any paint.
            this.SetReion();
            base.OnInvalidated(e);
        }

        public void SetReion()
        {
            if (_mBIsFirstSetReion)
            {
                // Width and Height are copied to float so the divisions below keep their
                // fractional part.
                float width = Width;
                float height = Height;
                if (BtnNormalStateBgImg == null || BtnLightStateBgImg == null)
                {
                    BtnNormalStateBgImg = ImageObject.GetResBitmap(strDarkImg);
                    BtnLightStateBgImg = ImageObject.GetResBitmap(strLightImg);
                }
                float imgWidth = BtnNormalStateBgImg.Width;
                float imgHeight = BtnNormalStateBgImg.Height;

                double tempWidth = width / imgWidth;
                double tempHeight = height / imgHeight;
                _widthScale = (float)tempWidth;
                _heightScale = (float)tempHeight;


                // A rectangle with corners (0,0), (344,0), (344,72) and (0,72) scaled to the
                // control; it matches the control bounds only when the bitmap is 344 by 72.
                this._ptArray = new Point[]{
					new Point((int)(0.0F*_widthScale),(int)(00.0F*_heightScale)),
					new Point((int)(344.0F*_widthScale),(int)(00.0F*_heightScale)),
					new Point((int)(344.0F*_widthScale),(int)(72f*_heightScale)),
				    new Point((int)(00.0F*_widthScale),(int)(72f*_heightScale))
					
				};
                // Appended only here, under the first-call flag, so _path never gets duplicate
                // figures.
                _path.AddPolygon(_ptArray);
                _mBIsFirstSetReion = false;
            }                

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paired with ResumeLayout(false) in finally, so layout resumes even on an early
            // return.
            this.SuspendLayout();
            try{

                if (BtnNormalStateBgImg == null)
                    return;

				// A disabled control is drawn as Disable on every paint; the state changes again
				// only when a mouse or selection override sets it.
				if (!this.Enabled)                    
					_state = State.Disable;
						  
                Graphics _graphics = e.Graphics;
                _graphics.SmoothingMode = SmoothingMode.HighQuality;
                // 高质量低速度呈现
                _graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                Rectangle rect = new Rectangle(0, 0, Width, Height);                

                // Equal only when Width and Height are both zero, since X and Y are always 0 here.
                if (rect == Rectangle.Empty)
                    return;

                // Paths inset from _ptArray by 1 and 2 pixels. The 1-pixel path takes the vertical
                // light-blue fade (alpha 85 of 255 at the top, fully transparent at the bottom).
                // The 2-pixel path takes the radial gray-to-dark fill.
                GraphicsPath path = CalculateShape.GetOffSetGraphicsPath(1, _ptArray);
                LinearGradientBrush lgb = new LinearGradientBrush(rect,
                    Color.FromArgb(85, Color.LightBlue),
                    Color.FromArgb(0, Color.White), LinearGradientMode.Vertical);

                GraphicsPath pathline = CalculateShape.GetOffSetGraphicsPath(2, _ptArray);
                PathGradientBrush pgb = new PathGradientBrush(pathline);
                pgb.CenterColor = System.Windows.Forms.ControlPaint.DarkDark(Color.LightBlue);
                pgb.SurroundColors = new Color[] { Color.Gray };

                //框线
                Pen _pen = new Pen(Color.LightBlue, 2F);

                // Hover and release draw the fade over the text; press draws a 2-pixel border and
                // no fade; leave draws the bitmap and text only. Enable and Disable fill the
                // radial path first, so the bitmap is drawn over it.
                switch (this._state)
                {
                    case State.MouseEnter:
                        //进入
                        _graphics.DrawImage(BtnLightStateBgImg, rect);

                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        _graphics.FillPath(lgb, path);

                        break;
                    case State.MouseDown:
                        //按下
                        _graphics.DrawImage(BtnLightStateBgImg, rect);
                        _graphics.DrawRectangle(_pen, rect);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        break;
                    case State.MouseLeave:
                        //离开
                        _graphics.DrawImage(BtnNormalStateBgImg, rect);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        break;
                    case State.MouseUp:
                        //释放鼠标        
                        _graphics.DrawImage(BtnNormalStateBgImg, rect);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        _graphics.FillPath(lgb, path);
                        break;
                    case State.Enable:
                        //可用
                        _graphics.FillPath(pgb, pathline);
                        _graphics.DrawImage(BtnNormalStateBgImg, rect);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        break;
                    case State.Disable:
                        //禁用
                        _graphics.FillPath(pgb, pathline);
                        _graphics.DrawImage(BtnNormalStateBgImg, rect);
                        if (SelectedItem != null)
                        {
                            StaticMethod.DrawComboBoxText(SelectedItem.ToString(), this.Font, ref _graphics, ref rect, ForeColor, RightToLeft);
                        }
                        break;
                }
                path.Dispose();
                lgb.Dispose();
                pathline.Dispose();
                pgb.Dispose();
                _pen.Dispose();
            }
            catch
            { 
            	
            }
            finally { this.ResumeLayout(false); }
        }

        /// <summary>
        /// Draws each list entry as white text on black, or highlight text on firebrick when the
        /// entry has focus. Text longer than 21 characters is cut to 21 plus "...", so a
        /// 25-character name shows its first 21.
        /// </summary>
        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            Rectangle rect = e.Bounds;
            //如果项的索引不是-1
            if (e.Index != -1)
            {
                if (e.Index >= 0)
                {
                    Rectangle fillRect = rect;
                    //获取填充颜色区域，那Bounds有点小,
                    // 默认为宽80，只有图片宽度的1/3，左边剩下2/3
                    fillRect.Width = fillRect.Left;
                    rect.X = fillRect.Right - 2;
                    rect.Width += 2;

                    string text = Items[e.Index].ToString();
                    if (text.Length > 21)
                    {
                        string temp = text.Substring(0, 21);
                        text = temp + "...";
                    }

                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Center;

                    // Debug.WriteLine is conditional on DEBUG, so release builds drop this call.
                    Debug.WriteLine("txt:" + text);

                    using (SolidBrush b = new SolidBrush(Color.Black))
                    {

                        if ((e.State & DrawItemState.Focus) == 0)//没获取到焦点
                        {
                            b.Color = Color.Black;
                            e.Graphics.FillRectangle(b, rect);
                            b.Color = Color.White;
                            e.Graphics.DrawString(text, this.Font, b, rect, sf);
                        }
                        else//获取焦点了
                        {
                            b.Color = Color.Firebrick;
                            e.Graphics.FillRectangle(b, rect);
                            b.Color = SystemColors.HighlightText;
                            e.Graphics.DrawString(text, this.Font, b, rect, sf);
                        }
                    }
                    sf.Dispose();
                }
            }
        }

        /// <summary>
        /// Repeats SetReion's scaling on every resize, without its first-call guard, so _ptArray
        /// follows the current size; _path keeps its first-built shape.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            float width = Width;
            float height = Height;
            if (BtnNormalStateBgImg == null || BtnLightStateBgImg == null)
            {
                BtnNormalStateBgImg = ImageObject.GetResBitmap(strDarkImg);
                BtnLightStateBgImg = ImageObject.GetResBitmap(strLightImg);
            }
            float imgWidth = BtnNormalStateBgImg.Width;
            float imgHeight = BtnNormalStateBgImg.Height;

            double tempWidth = width / imgWidth;
            double tempHeight = height / imgHeight;
            _widthScale = (float)tempWidth;
            _heightScale = (float)tempHeight;


            this._ptArray = new Point[]{
					new Point((int)(0.0F*_widthScale),(int)(00.0F*_heightScale)),
					new Point((int)(344.0F*_widthScale),(int)(00.0F*_heightScale)),
					new Point((int)(344.0F*_widthScale),(int)(72f*_heightScale)),
				    new Point((int)(00.0F*_widthScale),(int)(72f*_heightScale))
					
				};
            base.OnSizeChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both bitmaps and the one-time path are owned by this control and released only
                // on explicit disposal.
                this.BtnNormalStateBgImg.Dispose();
                this.BtnLightStateBgImg?.Dispose();
                _path.Dispose();
            }
            base.Dispose(disposing);
        }

        // e.g SelectedItem is changed
        protected override void OnSelectionChangeCommitted(System.EventArgs e)
        {
            // After a committed pick the box goes back to its idle look, even if the pointer is
            // still over it.
            _state = State.MouseLeave;
            this.Invalidate();
            base.OnSelectionChangeCommitted(e);
        }

    }
}
