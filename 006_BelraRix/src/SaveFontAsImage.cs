using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;

namespace BelraRix
{
    /// <summary>
    /// Draws the requested text white on black into an image of the device's size, grown along the
    /// scrolling direction up to the maximum area the dispatcher sets, converts it like
    /// ConvertImageToBinary and answers with image_width, image_height and binary_path.
    /// Request nodes: text, font_name, font_size (pixels; 0 fits the text to the height),
    /// image_width, image_height, direction (an eDirection value).
    /// </summary>
    internal class SaveFontAsImage
    {
        public enum eDirection { DIR_TOP_TO_BOTTOM, DIR_RIGHT_TO_LEFT }

        public class XmlInfo
        {
            public int iCmdId = 0;
            public int iVid = 0;
            public int iPid = 0;
            public string strDeviceSN = string.Empty;
            public string strText = string.Empty;
            public string strFontName = string.Empty;
            public int iFontSize = 0;
            public int iImageWidth = 0;
            public int iImageHeight = 0;
            public int iDirection = 0;
            public int iMaxWidth = 0;
            public int iMaxHeight = 0;
        }

        private static SaveFontAsImage m_instance;

        public static SaveFontAsImage getInstance()
        {
            if (m_instance == null)
                m_instance = new SaveFontAsImage();
            return m_instance;
        }

        public SaveFontAsImage()
        {
            m_instance = this;
        }

        /// <summary>
        /// For the other device families, which keep their own instance.
        /// </summary>
        protected SaveFontAsImage(bool bOtherFamily)
        {
        }

        /// <summary>
        /// Returns null when the XML does not load.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            XmlInfo xmlInfo = new XmlInfo();
            try
            {
                var doc = ReplyXml.Load(strXml);
                ReplyXml.ReadHeader(doc, ref xmlInfo.iCmdId, ref xmlInfo.iVid, ref xmlInfo.iPid, out xmlInfo.strDeviceSN);
                xmlInfo.strText = ReplyXml.ReadText(doc, "text");
                xmlInfo.strFontName = ReplyXml.ReadText(doc, "font_name");
                ReplyXml.ReadInt(doc, "font_size", ref xmlInfo.iFontSize);
                ReplyXml.ReadInt(doc, "image_width", ref xmlInfo.iImageWidth);
                ReplyXml.ReadInt(doc, "image_height", ref xmlInfo.iImageHeight);
                ReplyXml.ReadInt(doc, "direction", ref xmlInfo.iDirection);
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[" + GetType().Name + "][ParseXml] Exception: " + e.Message);
                return null;
            }
            return xmlInfo;
        }

        /// <summary>The device family's image converter.</summary>
        protected virtual string ConvertToBinary(string strImagePath)
        {
            return ConvertImageToBinary.getInstance().GetBinaryFile(strImagePath);
        }

        public void ResponseBinaryInfo(Socket socket, XmlInfo xmlInfo)
        {
            try
            {
                bool bVertical = xmlInfo.iDirection == (int)eDirection.DIR_TOP_TO_BOTTOM;
                string strBinaryPath = DrawAndConvert(xmlInfo.strText, xmlInfo.strFontName, xmlInfo.iFontSize, bVertical,
                    xmlInfo.iImageWidth, xmlInfo.iImageHeight, xmlInfo.iMaxWidth, xmlInfo.iMaxHeight, 0, 0, ConvertToBinary, out Size size);
                string strXml = ReplyXml.Generate(xmlInfo.iVid, xmlInfo.iPid, xmlInfo.strDeviceSN, xmlInfo.iCmdId,
                    "image_width", size.Width, "image_height", size.Height, "binary_path", strBinaryPath);
                ReplyXml.Send(socket, strXml, "[" + GetType().Name + "][ResponseBinaryInfo]");
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[" + GetType().Name + "][ResponseBinaryInfo] Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Draws the text from the offset, white on black. The image keeps the device's size but
        /// grows to fit the text along the direction (down when vertical, where the text wraps at
        /// the width; right otherwise), up to the maximum area. It is saved as a PNG and the
        /// converter's binary path returned.
        /// </summary>
        internal static string DrawAndConvert(string strText, string strFontName, int iFontSize, bool bVertical,
            int iWidth, int iHeight, int iMaxWidth, int iMaxHeight, int iOffsetX, int iOffsetY, Func<string, string> convert, out Size size)
        {
            using (Font font = new Font(strFontName == "" ? FontFamily.GenericSansSerif.Name : strFontName,
                iFontSize > 0 ? iFontSize : Math.Max(1, iHeight - 2 * iOffsetY), GraphicsUnit.Pixel))
            {
                SizeF text;
                using (Bitmap probe = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(probe))
                    text = bVertical ? g.MeasureString(strText, font, Math.Max(1, iWidth - iOffsetX)) : g.MeasureString(strText, font);
                int w = bVertical ? iWidth : Math.Max(iWidth, Math.Min(iMaxWidth, (int)Math.Ceiling(text.Width) + iOffsetX));
                int h = bVertical ? Math.Max(iHeight, Math.Min(iMaxHeight, (int)Math.Ceiling(text.Height) + iOffsetY)) : iHeight;
                size = new Size(w, h);
                string strImagePath = Path.Combine(Path.GetTempPath(), "BelraRix_text.png");
                using (Bitmap bmp = new Bitmap(w, h))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.Black);
                        var layout = bVertical ? new RectangleF(iOffsetX, iOffsetY, w - iOffsetX, h - iOffsetY) : new RectangleF(iOffsetX, iOffsetY, w, h);
                        g.DrawString(strText, font, Brushes.White, layout);
                    }
                    bmp.Save(strImagePath, ImageFormat.Png);
                }
                return convert(strImagePath);
            }
        }
    }

    internal class SaveFontAsImage_RGB : SaveFontAsImage
    {
        private static SaveFontAsImage_RGB m_instance;

        public static new SaveFontAsImage_RGB getInstance()
        {
            if (m_instance == null)
                m_instance = new SaveFontAsImage_RGB();
            return m_instance;
        }

        public SaveFontAsImage_RGB() : base(true)
        {
            m_instance = this;
        }

        protected override string ConvertToBinary(string strImagePath)
        {
            return ConvertImageToBinary_RGB.getInstance().GetBinaryFile(strImagePath);
        }
    }

    internal class SaveFontAsImage_M704 : SaveFontAsImage
    {
        private static SaveFontAsImage_M704 m_instance;

        public static new SaveFontAsImage_M704 getInstance()
        {
            if (m_instance == null)
                m_instance = new SaveFontAsImage_M704();
            return m_instance;
        }

        public SaveFontAsImage_M704() : base(true)
        {
            m_instance = this;
        }

        protected override string ConvertToBinary(string strImagePath)
        {
            return ConvertImageToBinary_M704.getInstance().GetBinaryFile(strImagePath);
        }
    }
}
