using System;
using System.Drawing;
using System.Net.Sockets;
using Windows.Media.Control;

namespace BelraRix
{
    /// <summary>
    /// Answers what is playing: "title - artist" drawn like SaveFontAsImage into one line from the
    /// offsets the dispatcher sets, within its maximum area, converted for the device family, with
    /// title, artist, image_width, image_height and binary_path. Request nodes as SaveFontAsImage:
    /// font_name, font_size, image_width, image_height.
    /// </summary>
    internal class MusicInfo
    {
        public class XmlInfo
        {
            public int iCmdId = 0;
            public int iVid = 0;
            public int iPid = 0;
            public string strDeviceSN = string.Empty;
            public string strFontName = string.Empty;
            public int iFontSize = 0;
            public int iImageWidth = 0;
            public int iImageHeight = 0;
            public int iWidthOffset = 0;
            public int iHeightOffset = 0;
            public int iMaxWidth = 0;
            public int iMaxHeight = 0;
        }

        private static MusicInfo m_instance;

        public static MusicInfo getInstance()
        {
            if (m_instance == null)
                m_instance = new MusicInfo();
            return m_instance;
        }

        public MusicInfo()
        {
            m_instance = this;
        }

        /// <summary>
        /// For the other device families, which keep their own instance.
        /// </summary>
        protected MusicInfo(bool bOtherFamily)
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
                xmlInfo.strFontName = ReplyXml.ReadText(doc, "font_name");
                ReplyXml.ReadInt(doc, "font_size", ref xmlInfo.iFontSize);
                ReplyXml.ReadInt(doc, "image_width", ref xmlInfo.iImageWidth);
                ReplyXml.ReadInt(doc, "image_height", ref xmlInfo.iImageHeight);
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

        public void ResponseMusicInfo(Socket socket, XmlInfo xmlInfo)
        {
            try
            {
                var session = GlobalSystemMediaTransportControlsSessionManager.RequestAsync().GetAwaiter().GetResult().GetCurrentSession();
                var media = session == null ? null : session.TryGetMediaPropertiesAsync().GetAwaiter().GetResult();
                string strTitle = media == null ? "" : media.Title;
                string strArtist = media == null ? "" : media.Artist;
                string strText = strArtist == "" ? strTitle : strTitle + " - " + strArtist;
                string strBinaryPath = SaveFontAsImage.DrawAndConvert(strText, xmlInfo.strFontName, xmlInfo.iFontSize, false,
                    xmlInfo.iImageWidth, xmlInfo.iImageHeight, xmlInfo.iMaxWidth, xmlInfo.iMaxHeight, xmlInfo.iWidthOffset, xmlInfo.iHeightOffset, ConvertToBinary, out Size size);
                string strXml = ReplyXml.Generate(xmlInfo.iVid, xmlInfo.iPid, xmlInfo.strDeviceSN, xmlInfo.iCmdId,
                    "title", strTitle, "artist", strArtist, "image_width", size.Width, "image_height", size.Height, "binary_path", strBinaryPath);
                ReplyXml.Send(socket, strXml, "[" + GetType().Name + "][ResponseMusicInfo]");
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[" + GetType().Name + "][ResponseMusicInfo] Exception: " + e.Message);
            }
        }
    }

    internal class MusicInfo_RGB : MusicInfo
    {
        private static MusicInfo_RGB m_instance;

        public static new MusicInfo_RGB getInstance()
        {
            if (m_instance == null)
                m_instance = new MusicInfo_RGB();
            return m_instance;
        }

        public MusicInfo_RGB() : base(true)
        {
            m_instance = this;
        }

        protected override string ConvertToBinary(string strImagePath)
        {
            return ConvertImageToBinary_RGB.getInstance().GetBinaryFile(strImagePath);
        }
    }

    internal class MusicInfo_M704 : MusicInfo
    {
        private static MusicInfo_M704 m_instance;

        public static new MusicInfo_M704 getInstance()
        {
            if (m_instance == null)
                m_instance = new MusicInfo_M704();
            return m_instance;
        }

        public MusicInfo_M704() : base(true)
        {
            m_instance = this;
        }

        protected override string ConvertToBinary(string strImagePath)
        {
            return ConvertImageToBinary_M704.getInstance().GetBinaryFile(strImagePath);
        }
    }
}
