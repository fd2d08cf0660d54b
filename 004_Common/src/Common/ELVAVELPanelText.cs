/*
 * Provides a clickable numeric field. The panel paints its current text over a translucent red
 * box, and a left click reveals an embedded borderless TextBox for editing. Keystrokes are
 * filtered to digits, backspace and a leading minus. Enter or loss of focus passes the typed text
 * to Update, which snaps the number to a grid chosen by IsType, stores a step index in Value,
 * raises ValueChanged and writes the snapped number back into the box for OnPaint to draw.
 * OnMouseDown records the pressed button so the click handler can ignore clicks that are not left
 * clicks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Common
{
    public class ELVAVELPanelText : Panel
    {
        /// <summary>
        /// Editor shown over the panel only while editing. Its Text also holds the displayed
        /// number, because OnPaint draws from it and CalcDPI parses it.
        /// </summary>
        public TextBox myELVAVELText;
        public event EventHandler ValueChanged;
        /// <summary>
        /// Set by OnMouseDown before the MouseClick event arrives, so the click handler can tell
        /// which button started the click.
        /// </summary>
        private MouseButtons pressedButton;
        /// <summary>
        /// Selects the snapping scale in Update. 0 means 50-unit steps capped at 7200; any other
        /// value means 100-unit steps clamped to 200..5000.
        /// </summary>
        private int isType;
        public int IsType
        {
            get { return isType; }
            set { isType = value; }
        }
        /// <summary>
        /// Step index computed by Update, not the number shown. With IsType 0 a shown 1250 gives
        /// 24; with other types 1200 gives 10. It is left unchanged when the text does not parse.
        /// </summary>
        private int value;
        public int Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public ELVAVELPanelText()
        {
            // User painting with double buffering and a transparent back colour lets OnPaint draw
            // the whole face, including the half-transparent fill.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.UpdateStyles();

            // The box sits one pixel inside the border with no border of its own and takes at most
            // five characters, so typed values range from -9999 to 99999.
            myELVAVELText = new TextBox();
            myELVAVELText.Location = new Point(1, 1);
            myELVAVELText.Size = new Size(47, 18);
            myELVAVELText.TextAlign = HorizontalAlignment.Center;
            myELVAVELText.MaxLength = 5;
            myELVAVELText.KeyPress += new KeyPressEventHandler(myELVAVELText_KeyPress);
            myELVAVELText.LostFocus += new EventHandler(myELVAVELText_LostFocus);
            myELVAVELText.BorderStyle = BorderStyle.None;
            this.Controls.Add(myELVAVELText);
            // Hidden until a left click; while it is hidden the panel shows the number through
            // OnPaint.
            myELVAVELText.Visible = false;
            this.MouseClick += new MouseEventHandler(ELVAVELPanelText_MouseClick);
        }
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        /// <summary>
        /// Committing on focus loss means clicking elsewhere applies the edit just as Enter does.
        /// </summary>
        public void myELVAVELText_LostFocus(object obj, EventArgs e)
        {
            Update(myELVAVELText.Text);
            myELVAVELText.Visible = false;
        }

        public void myELVAVELText_KeyPress(Object sender, KeyPressEventArgs e)
        {
            // Enter commits the text but is not marked handled; every other key goes through the
            // filter below. A space is rewritten to '\0', which then fails the digit test and is
            // suppressed.
            if (e.KeyChar == '\r')
            {
                Update((sender as TextBox).Text);
            }
            else
            {
                //過濾空白
                if (e.KeyChar == ' ')
                    e.KeyChar = '\0';
                //過濾負號(第1字元)
                if (e.KeyChar == '-' && ((TextBox)sender).Text.Length == 0)
                    return;
                //過濾負號(第2字元~最後1字元)
                if (e.KeyChar == '-')
                {
                    // Reached for a minus typed when the box already has text, so a minus is
                    // accepted only as the first character.
                    e.Handled = true;
                }
                //過濾非數字(含負號)，排除[del]
                else if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Acts only when the button recorded in OnMouseDown is the left one. A click while the box
        /// is showing hides it without calling Update directly.
        /// </summary>
        public void ELVAVELPanelText_MouseClick(object send, MouseEventArgs e)
        {
            if (pressedButton == MouseButtons.Left)
            {
                if (!myELVAVELText.Visible)
                {
                    myELVAVELText.Visible = true;
                    // Focus is given so typing goes straight into the box and a later focus loss
                    // commits it.
                    myELVAVELText.Focus();
                }
                else
                    myELVAVELText.Visible = false;
            }
        }

        /// <summary>
        /// Draws a firebrick fill at alpha 128 with a solid one-pixel border, then the box's text
        /// in white, centred and shifted one pixel left and two down.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Brush drawBrush = new SolidBrush(Color.White);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            using (Brush fill = new SolidBrush(Color.FromArgb(128, Color.Firebrick)))
                e.Graphics.FillRectangle(fill, 0, 0, Width, Height);
            using (Pen border = new Pen(Color.Firebrick))
                e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);

            // While enabled, an empty text is replaced with "0"; a disabled control clears the
            // text. Because painting writes to the box, a control that is disabled and then
            // re-enabled shows 0 rather than its old number.
            if (this.Enabled)
            {
                if (string.IsNullOrEmpty(myELVAVELText.Text))
                {
                    myELVAVELText.Text = "0";
                    e.Graphics.DrawString(
                        myELVAVELText.Text,
                        Font,
                        drawBrush,
                        new RectangleF(ClientRectangle.X - 1, ClientRectangle.Y + 2, ClientRectangle.Width, ClientRectangle.Height),
                        format);
                }
                else
                    e.Graphics.DrawString(
                        myELVAVELText.Text,
                        Font,
                        drawBrush,
                        new RectangleF(ClientRectangle.X - 1, ClientRectangle.Y + 2, ClientRectangle.Width, ClientRectangle.Height),
                        format);
            }
            else
            {
                myELVAVELText.Text = "";
                e.Graphics.DrawString(
                    myELVAVELText.Text,
                    Font,
                    drawBrush,
                    new RectangleF(ClientRectangle.X - 1, ClientRectangle.Y + 2, ClientRectangle.Width, ClientRectangle.Height),
                    format);
            }
            drawBrush.Dispose();
            format.Dispose();
            base.OnPaint(e);
        }

        /// <summary>
        /// Parses txt and snaps it, then raises ValueChanged before writing the snapped number back
        /// into the box and hiding it. Handlers therefore see Value already updated while the box
        /// still holds the raw text.
        /// </summary>
        public void Update(String txt)
        {
            int valueInt;
            try
            {
                valueInt = 0;
                // On failure TryParse leaves valueInt at 0. Unparseable non-empty text, such as a
                // lone "-", ends up shown as 0 with Value unchanged.
                if (int.TryParse(txt, out valueInt))
                {
                    if (IsType == 0)
                    {
                        if (valueInt <= 7200)
                        {
                            // Example: 1234 snaps to 1250, giving Value 24 and shown text 24*50+50
                            // = 1250. Anything below 50, negatives included, becomes Value 0 and
                            // text 50.
                            Value = UpdateSnapSwichDPI(valueInt);
                            valueInt = Value * 50 + 50;
                        }
                        else if (valueInt > 7200)
                        {
                            // Above 7200 the value is pinned to the top step, 143, which matches
                            // 7200 = 143*50+50.
                            Value = 143;
                            valueInt = 7200;
                        }
                    }
                    else
                    {
                        // CalcDPI reads myELVAVELText.Text, not txt, so for these types the result
                        // depends on the box's contents rather than the argument.
                        valueInt = CalcDPI();
                        // CalcDPI returns a multiple of 100 between 200 and 5000, and
                        // TextConvertValue maps each of these to an index from 0 to 48.
                        Value = TextConvertValue(valueInt);
                    }
                }
                else
                {   
                    //預設值
                    if (string.IsNullOrEmpty(txt))
                    {
                        // Empty text restores the lowest number of each scale, though Value itself
                        // is not changed here.
                        if (IsType == 0)
                        {
                            valueInt = 50;
                        }
                        else
                        {
                            valueInt = 200;
                        }
                    }
                }
                OnValueChanged(EventArgs.Empty);
                myELVAVELText.Text = valueInt.ToString();
                myELVAVELText.Visible = false;
            }
            catch (Exception)
            {
                // Any exception in the block, including one thrown by a ValueChanged handler,
                // resets the text to the scale's minimum. Value keeps whatever was assigned before
                // the throw, and the box is not hidden here.
                valueInt = 0;
                if (IsType == 0)
                {
                    valueInt = 50;
                }
                else
                {
                    valueInt = 200;
                }
                myELVAVELText.Text = valueInt.ToString();
            }
        }

        /// <summary>
        /// Rounds the box's number to the nearest hundred, with remainders up to 50 rounding down,
        /// then clamps the result to 200..5000. For example, 1250 gives 1200 and 1251 gives 1300,
        /// while 90 or any negative gives 200. Returns 0 when the box is empty.
        /// </summary>
        public int CalcDPI()
        {
            int value = 0;
            if (!string.IsNullOrEmpty(myELVAVELText.Text))
            {
                int textValue = Convert.ToInt32(myELVAVELText.Text);
                int remainder = textValue % 100;
                int hundreds = textValue / 100; 
                if (textValue < 5000 && textValue > 200)
                {
                    if (remainder <= 50)
                    {
                        value = hundreds * 100;
                    }
                    else
                    {
                        value = (hundreds + 1) * 100;
                    }
                }
                if (textValue >= 5000) 
                    value = 5000;
                if(textValue <= 200) 
                    value = 200;
            }
            return value;
        }

        /// <summary>
        /// Raises inputs below 50 to 50, rounds to the nearest multiple of 50 with remainders up to
        /// 25 rounding down, and returns the step number counted from 50. So 50 gives 0, 1234 gives
        /// 24 and 7200 gives 143. The caller's argument is not modified.
        /// </summary>
        public int UpdateSnapSwichDPI(int DPIint)
        {
            if (DPIint < 50)
                DPIint = 50;

            int remainder = DPIint % 50;
            int steps = DPIint / 50;
            int snapped = 0;
            if (remainder <= 25)
            {
                snapped = steps * 50;
            }
            else
            {
                snapped = (steps + 1) * 50;
            }
            return (snapped - 50) / 50;
        }
        /// <summary>
        /// Snaps to the nearest multiple of 600 (remainders up to 300 round down), writes that
        /// multiple back through the ref argument, and returns 144 to 149 for 7800 through 10800;
        /// any other snapped value returns 50. Example: 8000 has remainder 200, snaps to 7800 and
        /// returns 144, while 7200 snaps to itself and returns 50.
        /// </summary>
        public int TwoUpdateSnapSwichDPI(ref int DPIint)
        {
            if (DPIint < 50)
                DPIint = 50;
                
                int val = 0;
                int remainder = DPIint % 600;
                int steps = DPIint / 600;
                int snapped = 0;
                if (remainder <= 300)
                {
                    snapped = steps * 600;
                }
                else
                {
                    snapped = (steps + 1) * 600;
                }
             
            DPIint = snapped;
            switch (snapped)
            {
                case 7800:
                    val = 144;
                    break;
                case 8400:
                    val = 145;
                    break;
                case 9000:
                    val = 146;
                    break;
                case 9600:
                    val = 147;
                    break;
                case 10200:
                    val = 148;
                    break;
                case 10800:
                    val = 149;
                    break;
                default:
                    val = 50;
                    break;
            }
            return val;
        }

        /// <summary>
        /// Maps multiples of 100 from 200 to 5000 to (text - 200) / 100, so 200 gives 0 and 5000
        /// gives 48. Any other input falls through to 0, the same result as 200.
        /// </summary>
        public int TextConvertValue(int text)
        {
            int DPIValue = 0;

            switch (text)
            {
                case 200:
                    DPIValue = 0;
                    break;
                case 300:
                    DPIValue = 1;
                    break;
                case 400:
                    DPIValue = 2;
                    break;
                case 500:
                    DPIValue = 3;
                    break;
                case 600:
                    DPIValue = 4;
                    break;
                case 700:
                    DPIValue = 5;
                    break;
                case 800:
                    DPIValue = 6;
                    break;
                case 900:
                    DPIValue = 7;
                    break;
                case 1000:
                    DPIValue = 8;
                    break;
                case 1100:
                    DPIValue = 9;
                    break;
                case 1200:
                    DPIValue = 10;
                    break;
                case 1300:
                    DPIValue = 11;
                    break;
                case 1400:
                    DPIValue = 12;
                    break;
                case 1500:
                    DPIValue = 13;
                    break;
                case 1600:
                    DPIValue = 14;
                    break;
                case 1700:
                    DPIValue = 15;
                    break;
                case 1800:
                    DPIValue = 16;
                    break;
                case 1900:
                    DPIValue = 17;
                    break;
                case 2000:
                    DPIValue = 18;
                    break;
                case 2100:
                    DPIValue = 19;
                    break;
                case 2200:
                    DPIValue = 20;
                    break;
                case 2300:
                    DPIValue = 21;
                    break;
                case 2400:
                    DPIValue = 22;
                    break;
                case 2500:
                    DPIValue = 23;
                    break;
                case 2600:
                    DPIValue = 24;
                    break;
                case 2700:
                    DPIValue = 25;
                    break;
                case 2800:
                    DPIValue = 26;
                    break;
                case 2900:
                    DPIValue = 27;
                    break;
                case 3000:
                    DPIValue = 28;
                    break;
                case 3100:
                    DPIValue = 29;
                    break;
                case 3200:
                    DPIValue = 30;
                    break;
                case 3300:
                    DPIValue = 31;
                    break;
                case 3400:
                    DPIValue = 32;
                    break;
                case 3500:
                    DPIValue = 33;
                    break;
                case 3600:
                    DPIValue = 34;
                    break;
                case 3700:
                    DPIValue = 35;
                    break;
                case 3800:
                    DPIValue = 36;
                    break;
                case 3900:
                    DPIValue = 37;
                    break;
                case 4000:
                    DPIValue = 38;
                    break;
                case 4100:
                    DPIValue = 39;
                    break;
                case 4200:
                    DPIValue = 40;
                    break;
                case 4300:
                    DPIValue = 41;
                    break;
                case 4400:
                    DPIValue = 42;
                    break;
                case 4500:
                    DPIValue = 43;
                    break;
                case 4600:
                    DPIValue = 44;
                    break;
                case 4700:
                    DPIValue = 45;
                    break;
                case 4800:
                    DPIValue = 46;
                    break;
                case 4900:
                    DPIValue = 47;
                    break;
                case 5000:
                    DPIValue = 48;
                    break;
            }
            return DPIValue;
        }

        /// <summary>
        /// Records the button before the base class raises MouseDown, so the later MouseClick
        /// handler can read it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressedButton = e.Button;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Adds the Win32 WS_EX_TRANSPARENT extended style (0x20), so the window is painted after
        /// the siblings beneath it and the translucent fill shows what lies behind.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createparams = base.CreateParams;
                createparams.ExStyle |= 0x00000020;
                return createparams;
            }
        }
    }
}
