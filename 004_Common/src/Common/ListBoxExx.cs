/*
 * An owner-drawn ListBox of ListBoxItem rows, 50 pixels tall, whose OnPaint draws every row's
 * number and title, with the selected row in red. Double-clicking a row lays the shared txtEdit
 * box over it, and Enter then renames the row. If another row already has that title,
 * MacroMSGChanged is raised; otherwise OldMacroName is recorded and UpdateChanged is raised. Key
 * presses in the box are filtered by a weighted length limit. Mouse-wheel messages are dropped,
 * and the vertical scrollbar style is removed unless VerticalScrollbar is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Common
{
   public class ListBoxExx : ListBox
    {
        public ListBoxExx()
        {
            // With OwnerDrawFixed plus UserPaint the list draws nothing itself. Every row comes
            // from OnPaint, which places rows by ItemHeight.
            this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.ItemHeight = 50;
            this.ItemRec = new Rectangle();
            // The handlers are attached once here, and the same txtEdit instance serves every
            // rename.
            this.txtEdit.KeyDown += new KeyEventHandler(KeyDowns);
            this.txtEdit.KeyPress += new KeyPressEventHandler(Text_KeyPress);
        }

        /// <summary>
        /// Window style bit for the vertical scrollbar, which CreateParams strips while
        /// verticalScrollbar is false.
        /// </summary>
        private const int WS_VSCROLL = 0x200000;

        #region 属性

        /// <summary>
        /// Holds the title a row had before its last accepted rename. OnChangedKey sets it before
        /// raising UpdateChanged, so handlers can compare it with the new title on SelectedItem.
        /// </summary>
        public string OldMacroName { get; set; }


        /// <summary>
        /// UpdateChanged follows an accepted rename. MacroMSGChanged signals that the typed title
        /// duplicates another row, and the editor is left open.
        /// </summary>
        public event EventHandler UpdateChanged;
        public event EventHandler MacroMSGChanged;

        private Color _TitleColor;
        /// <summary>
        /// Empty until set. PaintInitialize turns an empty value into Black and builds TitleBrush
        /// from it, and TitleBrush draws the unselected rows.
        /// </summary>
        public Color TitleColor
        {
            get { return this._TitleColor; }
            set
            {
                try { this._TitleColor = value; }
                catch (Exception) { }
            }
        }

        private Color _DescriptionColor;
        public Color DescriptionColor
        {
            get { return this._DescriptionColor; }
            set
            {
                try { this._DescriptionColor = value; }
                catch (Exception) { }
            }
        }
        private Color _BodyColor;
        public Color BodyColor
        {
            get { return this._BodyColor; }
            set
            {
                try { this._BodyColor = value; }
                catch (Exception) { }
            }
        }
        private Color _SelectedColor;
        public Color SelectedColor
        {
            get { return this._SelectedColor; }
            set
            {
                try { this._SelectedColor = value; }
                catch (Exception) { }
            }
        }
        #endregion

        public TextBox txtEdit = new TextBox();
        /// <summary>
        /// The row being renamed, set by the double-click just before txtEdit is shown.
        /// OnChangedKey reads and changes its Title only while the editor is visible.
        /// </summary>
        private ListBoxItem clickItem = null;
        public UIStyle _UIStyle { get; set; }
        private Pen BorderPens;
        private Brush TitleBrush;
        private Brush DescriptionBrush;
        private Brush SelectedBrush;
        private Rectangle ItemRec;
        private bool verticalScrollbar;
        public bool canDoubleClick { get; set; }
        #region 方法


        /// <summary>
        /// 名称文本框焦点消息
        /// </summary>
        public void txtEdit_LostFocus(object obj, EventArgs e)
        {
            // Hiding the editor abandons the edit, because OnChangedKey acts only while txtEdit is
            // visible.
            txtEdit.Visible = false;
        }

        private void Text_KeyPress(object sender, KeyPressEventArgs e)
        {


            // Allowed characters are the CJK range, underscore, ASCII letters and digits, plus
            // backspace (8). Once the weighted length would pass 15, the key is refused unless it
            // is backspace.
            var allowed = new System.Text.RegularExpressions.Regex(@"^[一-龥_a-zA-Z0-9]+$");
            // Example: with nothing selected, six Chinese characters weigh 12, so a seventh gives
            // 14 and goes on to the character check. An eighth would give 16 and is refused. Below
            // the limit, a key outside the allowed set is still refused unless it is backspace.
            if (IsHanZi(e) <= 15)
            {
                if (!allowed.IsMatch(e.KeyChar.ToString()))
                {
                    if (e.KeyChar == 8)
                    {
                        // Leaving Handled false lets the TextBox delete the character as usual.
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
            else e.Handled = e.KeyChar != 8;
        }
   
        /// <summary>
        /// Weighted length: a letter or digit counts 1, a character above 0xFF counts 2, and
        /// anything else (such as underscore) counts 0. It includes the current text, less the
        /// selection that the key replaces, plus the key being pressed, so "ab" followed by one
        /// Chinese character gives 4.
        /// </summary>
        private  int IsHanZi(KeyPressEventArgs e)
        {
            int iRst = 0;

            System.Text.RegularExpressions.Regex regexHanZi = new System.Text.RegularExpressions.Regex(@"^[^\x00-\xFF]");
            System.Text.RegularExpressions.Regex regexZiMu = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z]");
            System.Text.RegularExpressions.Regex regexShuzi = new System.Text.RegularExpressions.Regex(@"^[0-9]");

            bool isChinese = false;
            bool isZiMu = false;
            bool isShuzi = false;
            int ZiMuNum = 0;
            int ChinaNum = 0;

            // The pressed key is weighed first. The three tests cannot overlap, since letters and
            // digits lie inside 0x00-0xFF.
            if (regexZiMu.IsMatch(e.KeyChar.ToString()))
            {
                isZiMu = true;
                ZiMuNum++;
            }
            if (regexHanZi.IsMatch(e.KeyChar.ToString()))
            {
                isChinese = true;
                ChinaNum += 2;
            }

            if (regexShuzi.IsMatch(e.KeyChar.ToString()))
            {
                isShuzi = true;
                ZiMuNum++;
            }

            char c;
            // Removing the selection models the key replacing it. Right after the double-click
            // selects the whole title, the first key press is therefore weighed alone.
            string textLeft = txtEdit.Text.Remove(txtEdit.SelectionStart, txtEdit.SelectionLength);
            for (int i = 0; i < textLeft.Length; i++)
            {

                c = textLeft[i];

                if (regexZiMu.IsMatch(c.ToString()))
                {
                    isZiMu = true;
                    ZiMuNum++;
                }
                else if (regexHanZi.IsMatch(c.ToString()))
                {
                    isChinese = true;
                    ChinaNum += 2;
                }
                else if (regexShuzi.IsMatch(c.ToString()))
                {
                    isShuzi = true;
                    ZiMuNum++;
                }
              
            }

            iRst = ZiMuNum + ChinaNum;
            return iRst;
        }

        public void KeyDowns(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                OnChangedKey();
            }
        }
        public void OnChangedKey()
        {
            bool bRet = false;
            // Empty text or a hidden editor does nothing here and leaves the editor as it is.
            if (txtEdit != null && !string.IsNullOrEmpty(txtEdit.Text)&&txtEdit.Visible)
            {
                // An unchanged title closes the editor without raising any event.
                if (clickItem.Title != txtEdit.Text)
                {
                    // This is an exact, case-sensitive comparison over every item. clickItem
                    // cannot match itself, because its title differs from the text on this branch.
                    foreach (ListBoxItem Item in Items)
                    {
                        if (Item.Title == txtEdit.Text)
                        {
                            bRet = true;
                            break;
                        }

                    }

                    if (bRet)
                    {
                        // The editor stays visible with the typed text, so the user can change it
                        // and press Enter again.
                        OnMacroMSGChanged(EventArgs.Empty);
                    }
                    else
                    {
                        // OldMacroName and SelectedItem are set before the title changes and
                        // UpdateChanged is raised, so handlers see the old name and the renamed
                        // row selected.
                        OldMacroName = clickItem.Title;
              
                        SelectedItem = clickItem;
      
                        txtEdit.Visible = false;

                        clickItem.Title = txtEdit.Text;
                        OnUpdateChanged(EventArgs.Empty);
                    }
                }
                else
                {
                    txtEdit.Visible = false;
                }
            }
        }


        protected virtual void OnMacroMSGChanged(EventArgs e)
        {
            if (MacroMSGChanged != null)
            {
                MacroMSGChanged(this, e);
            }
        }

        protected virtual void OnUpdateChanged(EventArgs e)
        {
            if (UpdateChanged != null)
            {
                UpdateChanged(this, e);
            }
        }

        /// <summary>
        /// Draws every item of the list, the selected one highlighted.
        /// </summary>
        /// <param name="pe">A PaintEventArgs that contains the event data. 
        /// The PaintEventArgs.Graphics property represents the graphics context used to draw.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            //绘制项
            PaintInitialize();

            for (int i = 0; i < Items.Count; i++)
            {
                ItemRec.X = 1;
                // Rows are laid out from TopIndex: with ItemHeight 50 and TopIndex 2, row 3 gets Y
                // = (3 - 2) * 50 + 1 = 51. Rows above TopIndex get a negative Y and fall outside
                // the client area. Each box is inset one pixel, giving Width - 3 by ItemHeight -
                // 2.
                ItemRec.Y = (-this.TopIndex + i) * ItemHeight + 1;
                ItemRec.Width = Width - 3;
                ItemRec.Height = ItemHeight - 2;
                //绘制所选中的项
                if (this.SelectedIndex == i)
                {
                    DrawSelectItems(pe, i, ItemRec);

                }
                else
                    DrawNormalItems(pe, i, ItemRec);
            }

            base.OnPaint(pe);
        }

        /// <summary>
        /// 绘制所选中的项
        /// </summary>
        private void DrawSelectItems(PaintEventArgs pe, int Index, Rectangle rec)
        {
            // Numbers below 100 start at x 7, and wider ones start at x 0. The title goes at x 36,
            // ItemHeight - 19 below the row top, so a row at Y 51 with ItemHeight 50 has its title
            // at Y 82.
            var sb = new SolidBrush(Color.Red);
            //绘制标题
            if (((ListBoxItem)Items[Index]).Num < 100)
            {
                pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Num.ToString(), this.Font, sb, 7, rec.Y + 2);
            }
            else if (((ListBoxItem)Items[Index]).Num > 99)
            {
                pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Num.ToString(), this.Font, sb, 0, rec.Y + 2);
            }
            //绘制描述
            pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Title, this.Font, sb, 36, rec.Y + (ItemHeight - 19));
            sb.Dispose();
        }

        /// <summary>
        /// 绘制正常状态下的项
        /// </summary>
        private void DrawNormalItems(PaintEventArgs pe, int Index, Rectangle rec)
        {

            //绘制标题
            if (((ListBoxItem)Items[Index]).Num < 100)
            {
                // Relies on the TitleBrush that PaintInitialize builds at the start of OnPaint.
                pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Num.ToString(), this.Font, this.TitleBrush, 7, rec.Y + 2);
            }
            else if (((ListBoxItem)Items[Index]).Num > 99)
            {
                pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Num.ToString(), this.Font, this.TitleBrush, 0, rec.Y + 2);
            }
            //绘制描述
            pe.Graphics.DrawString(((ListBoxItem)Items[Index]).Title, this.Font, this.TitleBrush, 36, rec.Y + (ItemHeight - 19));
        }

        /// <summary>
        /// 单击控件事件
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Repainting on click shows the new selection in red. Any open editor is hidden, which
            // discards its text.
            this.Refresh();

            if (txtEdit.Visible == true)
                txtEdit.Visible = false;


            base.OnMouseClick(e);
        }

        /// <summary>
        /// 单击控件时刷新
        /// </summary>
        private void OnClick(object sender, System.EventArgs e)
        {
            // Draws the rows once straight to the screen through a temporary Graphics, which is
            // disposed right after, and then Refresh requests a full repaint.
            var p = new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle);
            this.OnPaint(p);
            p.Graphics.Dispose();
            this.Refresh();
        }


        /// <summary>
        /// 判断是否为数字类型
        /// </summary>
        private bool isnumeric(string itemvalue)
        {
            // Matches an optional minus, digits, any run of dots and at most three trailing
            // digits. "-12.5" and "12345" pass, "1.2345" fails, and the empty string passes too.
            return isregex(@"^(-?[0-9]*[.]*[0-9]{0,3})$", itemvalue);
        }

        /// <summary>
        /// Any exception, such as one from an invalid pattern or a null value, yields false.
        /// </summary>
        private bool isregex(string regexvalue, string itemvalue)
        {
            try
            {
                var r = new System.Text.RegularExpressions.Regex(regexvalue);
                if (r.IsMatch(itemvalue)) return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 鼠标滚动
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            var p = new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle);
            this.OnPaint(p);
            p.Graphics.Dispose();
            this.Refresh();
        }

        /// <summary>
        /// 双击控件时执行的事件
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Repaints first so the current selection is drawn before the editor opens.
            var p = new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle);
            this.OnPaint(p);
            p.Graphics.Dispose();
            this.Refresh();
            base.OnMouseDoubleClick(e);
            int SelectIndex = this.SelectedIndex;
            // Without a selection, or with an empty title, no editor opens.
            if (SelectIndex < 0)
                return;
            clickItem = (ListBoxItem)Items[this.SelectedIndex];
            if (!string.IsNullOrEmpty(clickItem.Title))
            {
                string OldTitle = clickItem.Title;
                var rec = new Rectangle();
                rec.X = 33;
                // The editor covers the selected row from x 33. With Width 200, SelectIndex 1 and
                // TopIndex 0, it sits at (33, 50) and is 144 wide (Width - 46 - 10) by ItemHeight
                // tall.
                rec.Y = (-this.TopIndex + SelectIndex) * ItemHeight;
                rec.Width = Width - 46;
                rec.Height = ItemHeight;
                txtEdit.Multiline = false;
                txtEdit.Parent = this;
                // MaxLength caps the character count at 15, alongside the weighted limit in
                // Text_KeyPress.
                txtEdit.MaxLength = 15;
                txtEdit.Location = new Point(rec.X, rec.Y);
                txtEdit.Size = new Size(rec.Width - 10, rec.Height);
                txtEdit.Visible = true;
                txtEdit.Text = OldTitle;
                // Focus then SelectAll makes the first key replace the whole old title.
                txtEdit.Focus();
                txtEdit.SelectAll();
            }
        }

        /// <summary>
        /// 颜色初始化
        /// </summary>
        private void PaintInitialize()
        {
            #region 初始化各部分颜色值

            // Empty colours are replaced with defaults, and the brushes are rebuilt on every
            // paint, the last paint's released first.
            this.TitleColor = this.TitleColor.IsEmpty ? Color.Black : this.TitleColor;
            this.DescriptionColor = this.DescriptionColor.IsEmpty ? Color.Black : this.DescriptionColor;
            this.BodyColor = this.BodyColor.IsEmpty ? Color.LightSteelBlue : this.BodyColor;
            this.SelectedColor = this.SelectedColor.IsEmpty ? Color.White : this.SelectedColor;

            #endregion 初始化各部分颜色值

            // The four objects are created together below, so a non-null TitleBrush means all four
            // exist and can be disposed.
            if (TitleBrush != null)
            {
                TitleBrush.Dispose();
                DescriptionBrush.Dispose();
                BorderPens.Dispose();
                SelectedBrush.Dispose();
            }
            TitleBrush = new SolidBrush(this.TitleColor);
            DescriptionBrush = new SolidBrush(this.DescriptionColor);
            BorderPens = new Pen(this.BodyColor);
            SelectedBrush = new SolidBrush(this.SelectedColor);
        }
        #endregion
        #region 水平滚动条问题
        protected override void WndProc(ref Message m)
        {
            // 0x20A is WM_MOUSEWHEEL. Dropping it keeps it from base handling, so the wheel does
            // not scroll the list, while every other message passes to base.
            if (m.Msg == 0x20A)
            {
            }
            else base.WndProc(ref m);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // CreateParams is read when the native window is created, so this takes effect on
                // creation or on RecreateHandle.
                if (!verticalScrollbar)
                    cp.Style &= ~WS_VSCROLL;
                return cp;
            }
        }

        public virtual bool VerticalScrollbar
        {
            get
            {
                return this.verticalScrollbar;
            }
            set
            {
                // The handle is rebuilt only on a real change, since rebuilding recreates the
                // native window to reapply CreateParams.
                if (this.verticalScrollbar != value)
                {
                    verticalScrollbar = value;
                    RecreateHandle();
                }
            }
        }
        #endregion
    }
}
