using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace BelraRix
{
    /// <summary>
    /// Converts an image or GIF for the RGB devices (also for the RGB 8x22 command): temp_rgb.bin holds
    /// the header of the grey converters (01 00 E8 03 for one frame; for an animated GIF the frame
    /// count and each frame's duration in ms, two bytes each, low byte first) and then, frame after
    /// frame, the pixels row by row from the top, three bytes each: red, green, blue.
    /// </summary>
    internal class ConvertImageToBinary_RGB
    {
        public class XmlInfo
        {
            public int iCmdId = 0;
            public int iVid = 0;
            public int iPid = 0;
            public string strFilePath = string.Empty;
            public string strDeviceSN = string.Empty;
        }

        private static ConvertImageToBinary_RGB m_instance;

        public static ConvertImageToBinary_RGB getInstance()
        {
            if (m_instance == null)
                m_instance = new ConvertImageToBinary_RGB();
            return m_instance;
        }

        private readonly object m_lock = new object();
        private string MODULE_DIR = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BRIVERIA\ArmourySDK\Keyboard\";

        public ConvertImageToBinary_RGB()
        {
            m_instance = this;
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
                xmlInfo.strFilePath = ReplyXml.ReadText(doc, "image_path");
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_RGB][ParseXml] Exception: " + e.Message);
                return null;
            }
            return xmlInfo;
        }

        public void ThreadRun(object obj, Socket socket)
        {
            try
            {
                XmlInfo xmlInfo = (XmlInfo)obj;
                xmlInfo.strFilePath = GetBinaryFile(xmlInfo.strFilePath);
                string strXml = ReplyXml.Generate(xmlInfo.iVid, xmlInfo.iPid, xmlInfo.strDeviceSN, xmlInfo.iCmdId, "binary_path", xmlInfo.strFilePath);
                ReplyXml.Send(socket, strXml, "[ConvertImageToBinary_RGB][ThreadRun]");
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_RGB][ThreadRun] Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Writes temp.bin and returns its path, or an empty string when the image can't be read.
        /// </summary>
        public string GetBinaryFile(string strFilePath)
        {
            try
            {
                using (Image image = Image.FromFile(strFilePath))
                using (var stream = new MemoryStream())
                {
                    bool bAnimated = Array.IndexOf(image.FrameDimensionsList, FrameDimension.Time.Guid) >= 0;
                    int iFrameCount = bAnimated ? image.GetFrameCount(FrameDimension.Time) : 1;
                    if (iFrameCount > 1)
                    {
                        stream.Write(BitConverter.GetBytes((ushort)iFrameCount), 0, 2);
                        for (int i = 0; i < iFrameCount; i++)
                        {
                            // The delay property holds every frame's delay, or (libgdiplus) the
                            // active frame's. Hundredths of a second become milliseconds; no delay
                            // counts as 100 ms.
                            image.SelectActiveFrame(FrameDimension.Time, i);
                            byte[] delays = image.GetPropertyItem(0x5100).Value;
                            int iDuration = BitConverter.ToInt32(delays, delays.Length > 4 * i ? 4 * i : 0) * 10;
                            stream.Write(BitConverter.GetBytes((ushort)(iDuration == 0 ? 100 : iDuration)), 0, 2);
                        }
                    }
                    else
                    {
                        stream.Write(new byte[] { 0x01, 0x00, 0xE8, 0x03 }, 0, 4);
                    }
                    for (int i = 0; i < iFrameCount; i++)
                    {
                        if (bAnimated)
                            image.SelectActiveFrame(FrameDimension.Time, i);
                        using (Bitmap bmp = new Bitmap(image))
                        {
                            for (int y = 0; y < bmp.Height; y++)
                                for (int x = 0; x < bmp.Width; x++)
                                {
                                    Color color = bmp.GetPixel(x, y);
                                    stream.Write(new[] { color.R, color.G, color.B }, 0, 3);
                                }
                        }
                    }
                    string strResult = MODULE_DIR + "temp_rgb.bin";
                    File.WriteAllBytes(strResult, stream.ToArray());
                    return strResult;
                }
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_RGB][GetBinaryFile] Exception: " + e.Message);
                return "";
            }
        }

        /// <summary>
        /// Converts on a thread of its own, one at a time since all write temp_rgb.bin, and answers
        /// on this call's socket with binary_path.
        /// </summary>
        public void Run(Socket socket, XmlInfo xmlInfo)
        {
            Thread thread = new Thread(() => { lock (m_lock) ThreadRun(xmlInfo, socket); });
            thread.Start();
        }
    }
}
