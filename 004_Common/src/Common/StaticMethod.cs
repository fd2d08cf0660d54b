/*
 * Text-drawing helpers for custom controls. DrawComboBoxText shortens text by the class of its
 * first character and passes it to DrawText, which measures, aligns, shifts and draws it; DrawEdge
 * outlines a polygon.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Common
{
    //静态的帮助类
    public class StaticMethod
    {
        /// <summary>
        /// Each pattern tests only the first character: one above U+00FF, a Latin letter, or a
        /// digit.
        /// </summary>
        private static Regex regChina = new Regex("^[^\x0000-\x00FF]");
        private static Regex regEnglish = new Regex("^[a-zA-Z]");
        private static Regex regNumber = new Regex("^[0-9]");
        public static void DrawComboBoxText(string text, Font font, ref Graphics _graphics, ref Rectangle rect, Color foreColor, RightToLeft rightToLeft)
        {
            string outTxt = string.Empty;
            // Starts 2 pixels right of rect and is 23 pixels narrower, so its right edge is 21
            // pixels inside rect's; a 160-wide rect gives 137. The copy keeps DrawText's shrinking
            // away from the caller's rect.
            Rectangle newrect = new Rectangle(rect.X + 2, rect.Y, rect.Width - 23, rect.Height);

            if (regEnglish.IsMatch(text))
            {
                // Exactly 12 characters also gets "...": "ABCDEFGHIJKL" becomes "ABCDEFGHIJKL...".
                if (text.Length >= 12)
                    outTxt = text.Substring(0, 12) + "...";
                else
                    outTxt = text;
            }
            else if (regChina.IsMatch(text) || regNumber.IsMatch(text))
            {
                // Nine or more characters keep only six, so "123456789" becomes "123456...".
                if (text.Length >= 9)
                    outTxt = text.Substring(0, 6) + "...";
                else
                    outTxt = text;
            }
            else
            {
                if (text.Length >= 9)
                    outTxt = text.Substring(0, 6) + "...";
                else
                    outTxt = text;
            } 

            DrawText(outTxt, font, ref _graphics, ref newrect, foreColor, rightToLeft, ContentAlignment.MiddleCenter);
        }

        /// <summary>
        /// 判断输入字符串中是汉字的个数，英文加1，汉字加2
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        private static int IsHanZi(string txt)
        {
            int chLength = 0;
            bool isChinese = false;
            bool isEnglish = false;
            bool isNumber = false;
            int engLen = 0;
            int chnLen = 0;

            // Letters and digits count 1 and characters above U+00FF count 2; anything else, such
            // as spaces or punctuation, adds nothing.
            foreach (var item in txt)
            {
                if (regEnglish.IsMatch(item.ToString()))
                {
                    isEnglish = true;
                    engLen+=1;
                }

                else if (regChina.IsMatch(item.ToString()))
                {
                    isChinese = true;
                    chnLen += 2;
                }

                else if (regNumber.IsMatch(item.ToString()))
                {
                    isNumber = true;
                    engLen += 1;
                }
            }
            chLength = engLen + chnLen;
            return chLength;
        }
        public static void DrawBarrePanelText(string text, Font font, ref Graphics _graphics, ref Rectangle rect, Color foreColor, RightToLeft rightToLeft, ContentAlignment textAlign)
        {
            // Unlike the combo box path, it draws the text unshortened in the caller's own rect
            // with the caller's alignment.
            DrawText(text, font, ref _graphics, ref rect, foreColor, rightToLeft, textAlign);
        }
        /// <summary>
        /// 画文本
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="font">字体</param>
        /// <param name="_graphics">画板</param>
        /// <param name="foreColor">文本颜色</param>
        /// <param name="textAlign">文字位置</param>
        public static void DrawText(string text, Font font, ref Graphics _graphics, ref Rectangle rect, Color foreColor, RightToLeft rightToLeft, ContentAlignment textAlign)
        { 
            Brush b;
            Size size;
            // measure the string to see how big the image needs to be
            
            using (StringFormat sf = new StringFormat())
            {
                // With Show, an ampersand marks the next character for underlining and is not
                // drawn, so the measured size matches the drawn text.
                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
                SizeF sizef = _graphics.MeasureString(text, font, new SizeF(rect.Width, rect.Height), sf);


                // Rounds each dimension up, so a measured 40.2 by 12.1 becomes 41 by 13.
                size = Size.Ceiling(sizef);
            }


            // Shrinks by 4 pixels on each side; because rect is passed by ref, the caller's
            // rectangle is shrunk as well.
            rect.Inflate(-4, -4);
            Rectangle r = rect;


            r = ImageDrawRect.HAlignWithin(size, r, textAlign);
            r = ImageDrawRect.VAlignWithin(size, r, textAlign);

            // X is shifted, not scaled, so the text keeps its aligned place within the box. For
            // example, X 40 becomes 41.
            r.X = (int)(r.X + 1.25);

            // draw the string into the bitmap
            StringFormat sf2 = new StringFormat();
            sf2.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            b = new SolidBrush(foreColor);

            _graphics.DrawString(text, font, b, r, sf2);
            b.Dispose();
            sf2.Dispose();
        }
        /// <summary>
        /// 描边
        /// </summary>
        /// <param name="_graphics"></param>
        /// <param name="_ptArray"></param>
        public static void DrawEdge(Graphics _graphics, Point[] _ptArray)
        {
            // Leaves the caller's Graphics in AntiAlias mode after the call.
            Pen p = new Pen(Color.GreenYellow, 3f);
            _graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            _graphics.DrawPolygon(p, _ptArray);
            p.Dispose();
        }
    }

}
