/*
 * Converts an image into a packed 4-bit binary file and reports the result as XML over a socket. A
 * caller parses a request with ParseXml and passes it to Run. Run starts a thread that holds a
 * shared lock and calls ThreadRun. ThreadRun calls GetBinaryFile, which loads a still image or the
 * frames of a GIF through LoadGif, keeps each pixel's red channel, packs two pixels per byte with
 * MergePixel and writes a header plus the data to temp.bin in a fixed folder. ThreadRun then puts
 * that path into the request, builds a reply with GenerateXml and sends it as UTF-8 if the socket
 * is connected; each step logs and swallows its own exceptions, returning null or an empty string
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Net.Sockets;
using static BelraRix.ConvertImageToBinary_M704;
using System.Drawing.Imaging;
using System.Threading;

namespace BelraRix
{
    /// <summary>
    /// Holds the shared instance, the last request's socket and info, and the lock that makes
    /// conversions run one after another.
    /// </summary>
    class ConvertImageToBinary_M704
    {
        /// <summary>
        /// One decoded GIF frame: a standalone bitmap and its duration, which LoadGif has already
        /// multiplied by 10, with zero replaced by 100.
        /// </summary>
        private class FrameInfo
        {
            public Bitmap bmp;
            public int iDuration;
        }

        private static ConvertImageToBinary_M704 m_instance = null;
        
        /// <summary>
        /// Creates an instance on the first call only; because the constructor also assigns
        /// m_instance, any instance constructed later replaces the one returned here.
        /// </summary>
        public static ConvertImageToBinary_M704 getInstance()
        {
            if (m_instance == null)
                m_instance = new ConvertImageToBinary_M704();
            return m_instance;
        }

        /// <summary>
        /// Request and reply data: ParseXml fills it from device_sn and image_path, while
        /// GenerateXml writes strDeviceSN as sn and strFilePath, by then the output path, as
        /// binary_path.
        /// </summary>
        public class XmlInfo
        {
            public int iCmdId = 0;
            public int iVid = 0;
            public int iPid = 0;

            public string strFilePath = string.Empty;
            public string strDeviceSN = string.Empty;
        }
        private Socket m_socket = null;
        private XmlInfo m_xmlInfo = null;
        /// <summary>
        /// Each worker thread started by Run takes this lock for the whole conversion and send, so
        /// only one thread writes temp.bin at a time.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Ends with a backslash so that "temp.bin" can be appended directly; every conversion
        /// writes that same file here.
        /// </summary>
        string MODULE_DIR = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\BRIVERIA\\ArmourySDK\\Keyboard\\";

        public ConvertImageToBinary_M704()
        {
            m_instance = this;
        }

        /// <summary>
        /// Missing nodes keep their defaults of 0 or empty, and a non-numeric id, vid or pid
        /// becomes 0 through TryParse. Only XML that fails to load makes it log and return null.
        /// Example: &lt;root&gt;&lt;command_id&gt;7&lt;/command_id&gt;&lt;/root&gt; gives iCmdId 7,
        /// vid and pid 0, and an empty serial and path.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            XmlInfo xmlINFO = new XmlInfo();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXml);
                XmlNode node = xmlDoc.SelectSingleNode("/root/command_id");
                if (node != null)
                    int.TryParse(node.InnerText, out xmlINFO.iCmdId);
                node = xmlDoc.SelectSingleNode("/root/vid");
                if (node != null)
                    int.TryParse(node.InnerText, out xmlINFO.iVid);
                node = xmlDoc.SelectSingleNode("/root/pid");
                if (node != null)
                    int.TryParse(node.InnerText, out xmlINFO.iPid);
                node = xmlDoc.SelectSingleNode("/root/device_sn");
                if (node != null)
                    xmlINFO.strDeviceSN = node.InnerText;
                else
                    xmlINFO.strDeviceSN = "";

                node = xmlDoc.SelectSingleNode("/root/image_path");
                if (node != null)
                    xmlINFO.strFilePath = node.InnerText;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][ParseXml] Exception: " + ex.Message);
                return null;
            }
            
            return xmlINFO;
        }

        private string GenerateXml(XmlInfo xmlInfo)
        {
            try
            {
                string strXml = "";

                XmlDocument xmlDoc = new XmlDocument();

                //create xml header
                XmlDeclaration xmldeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                // DocumentElement is still null at this point, so InsertBefore places the
                // declaration as the document's first node, ahead of the root appended next.
                XmlElement root = xmlDoc.DocumentElement;
                xmlDoc.InsertBefore(xmldeclaration, root);
            
                XmlElement EventElement = xmlDoc.CreateElement(string.Empty, "root", string.Empty);
                xmlDoc.AppendChild(EventElement);

                XmlElement command_id = xmlDoc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText command_id_text = xmlDoc.CreateTextNode(xmlInfo.iCmdId.ToString());
                command_id.AppendChild(command_id_text);
                EventElement.AppendChild(command_id);

                XmlElement vid_element = xmlDoc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText vid_text = xmlDoc.CreateTextNode(xmlInfo.iVid.ToString());
                vid_element.AppendChild(vid_text);
                EventElement.AppendChild(vid_element);

                XmlElement pid_element = xmlDoc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText pid_text = xmlDoc.CreateTextNode(xmlInfo.iPid.ToString());
                pid_element.AppendChild(pid_text);
                EventElement.AppendChild(pid_element);

                // The sn element is written only when the serial is neither empty nor twelve
                // zeros; ParseXml sets a missing device_sn to empty, so the element is then left
                // out.
                if(!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement sn_element = xmlDoc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText sn_text = xmlDoc.CreateTextNode(xmlInfo.strDeviceSN);
                    sn_element.AppendChild(sn_text);
                    EventElement.AppendChild(sn_element);
                }                

                XmlElement binary_path_element = xmlDoc.CreateElement(string.Empty, "binary_path", string.Empty);
                XmlText binary_path_text = xmlDoc.CreateTextNode(xmlInfo.strFilePath);
                binary_path_element.AppendChild(binary_path_text);
                EventElement.AppendChild(binary_path_element);

                // OuterXml includes the declaration; this string, or an empty one on failure, is
                // what ThreadRun sends.
                strXml = xmlDoc.OuterXml;
                ACLog.getInstance().WriteLog(strXml);
                return strXml;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][GenerateXml] Exception: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// obj must be an XmlInfo. Its strFilePath is overwritten in place with the output path,
        /// which is empty if conversion failed, and the reply is still built and sent in that case.
        /// </summary>
        public void ThreadRun(object obj, Socket socket)
        {
            try
            {
                XmlInfo xmlInfo = (XmlInfo)obj;
                string strBinaryPath = GetBinaryFile(xmlInfo.strFilePath);
                xmlInfo.strFilePath = strBinaryPath;
                string strXml = GenerateXml(xmlInfo);
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][ThreadRun] " + strXml);
                if (socket == null)
                    ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][ThreadRun] Socket = null");
                if (socket != null && !socket.Connected)
                    ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][ThreadRun] Socket Connected = FALSE");

                // The reply goes out as raw UTF-8 bytes with no length prefix or terminator; a
                // null or disconnected socket is only logged, and nothing is sent.
                byte[] buffer = Encoding.UTF8.GetBytes(strXml);

                if (socket != null && socket.Connected)
                    socket.Send(buffer, buffer.Length, SocketFlags.None);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][ThreadRun] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Output layout: a header, then each frame's packed pixels in order. A still image or a
        /// one-frame GIF gets four fixed header bytes. With n&gt;1 frames the header is 2n+2 bytes:
        /// the frame count, low byte first, then two bytes of duration per frame. Example: a 100x50
        /// still image gives 4 + 100*50/2 = 2504 bytes.
        /// </summary>
        public string GetBinaryFile(string strFilePath)
        {
            int stillHeaderSize = 4;
            int gifHeaderSize = 0;
            string strOutPath = "";
            Bitmap bmp = null;
            bool GIF_Flag = false;
            List<FrameInfo> bmpList = null;
            //load Image File
            byte[,] chPixelBuffer = null;
            byte[,] MergePixelBuffer = null;
            byte[] auOutputBuffer = null;
            try
            {
                // The GIF branch is taken when the path contains ".gif" or ".GIF" anywhere; any
                // other path, ".Gif" included, is loaded as a single Bitmap.
                if (strFilePath.Contains(".gif") || strFilePath.Contains(".GIF"))
                {
                    GIF_Flag = true;
                    // If LoadGif fails it returns null, the Count call then throws into the catch
                    // below, and the method returns an empty path.
                    bmpList = LoadGif(strFilePath);
                    gifHeaderSize = bmpList.Count() * 2 + 2;
                    // The buffers are sized from frame 0's untrimmed size and reused for every
                    // frame, so the even-trimmed dimensions used below always fit.
                    chPixelBuffer = new byte[bmpList.Count(), bmpList[0].bmp.Width * bmpList[0].bmp.Height];
                    MergePixelBuffer = new byte[bmpList.Count(), bmpList[0].bmp.Width * bmpList[0].bmp.Height / 2];
                }
                else
                {
                    bmp = new Bitmap(strFilePath);
                    chPixelBuffer = new byte[1, bmp.Width * bmp.Height];
                    MergePixelBuffer = new byte[1, bmp.Width * bmp.Height / 2];
                }

                int outCount = 0;
                int outHeight = 0;
                int outWidth = 0;
                int HeaderCount = 0;
                if (GIF_Flag)
                {
                    outCount = bmpList.Count();
                    outHeight = bmpList[0].bmp.Height;
                    outWidth = bmpList[0].bmp.Width;
                    // An odd dimension drops its last row or column so that rows pair into whole
                    // bytes: a 101x51 image is encoded as 100x50.
                    if (outHeight % 2 != 0)
                        outHeight = outHeight - 1;
                    if (outWidth % 2 != 0)
                        outWidth = outWidth - 1;
                    // A one-frame GIF takes the same four-byte still header as a plain image.
                    if (outCount == 1)
                        HeaderCount = stillHeaderSize;
                    else
                        HeaderCount = gifHeaderSize;
                    auOutputBuffer = new byte[HeaderCount];
                }
                else
                {
                    outCount = 1;
                    outHeight = bmp.Height;
                    outWidth = bmp.Width;
                    if (outHeight % 2 != 0)
                        outHeight = outHeight - 1;
                    if (outWidth % 2 != 0)
                        outWidth = outWidth - 1;
                    HeaderCount = stillHeaderSize;
                    auOutputBuffer = new byte[HeaderCount];
                }
                // Get Byte Data
                for (int k = 0; k < outCount; k++)
                {
                    // Rows are read bottom to top, but each pixel lands at its row-major index
                    // i*outWidth+j, so the buffer still ends up top row first. Only the red
                    // channel is kept.
                    for (int i = outHeight - 1; i >= 0; i--)
                    {
                        for (int j = 0; j < outWidth; j++)
                        {
                            Color color;
                            if (GIF_Flag)
                                color = bmpList[k].bmp.GetPixel(j, i);
                            else
                                color = bmp.GetPixel(j, i);

                            byte pixel = color.R;
                            int index = i * outWidth + j;
                            chPixelBuffer[k, index] = pixel;
                        }
                    }
                    int offset = 0;
                    for (int i = 0; i < outHeight; i++)
                    {
                        // Each pair of horizontally adjacent pixels becomes one byte, so a row of
                        // outWidth pixels yields outWidth/2 bytes and offset runs up to
                        // outWidth*outHeight/2.
                        for (int j = 0; j < outWidth; j = j + 2)
                        {
                            int index_1 = i * outWidth + j;
                            int index_2 = i * outWidth + (j + 1);
                            //2byte -> 1byte                
                            int result = MergePixel(chPixelBuffer[k, index_1], chPixelBuffer[k, index_2]);
                            // MergePixel returns 0..255, so on a little-endian machine the first
                            // byte from BitConverter holds the whole value.
                            byte[] array = BitConverter.GetBytes(result);
                            MergePixelBuffer[k, offset++] = array[0];
                        }
                    }
                }

                // The still image and the GIF frame bitmaps are disposed here; only the frame
                // durations in bmpList are read below.
                if (bmp != null)
                    bmp.Dispose();
                if (bmpList != null)
                    foreach (FrameInfo frame in bmpList)
                        frame.bmp.Dispose();

                if (GIF_Flag && outCount > 1)
                {
                    byte[] countBytes = BitConverter.GetBytes(outCount);
                    auOutputBuffer[0] = countBytes[0];
                    auOutputBuffer[1] = countBytes[1];
                    // After the two count bytes, k steps through the header two bytes at a time,
                    // and k/2-1 maps it to a frame. For 3 frames the header is 8 bytes and k=2,4,6
                    // read frames 0,1,2.
                    for (int k = 2; k < gifHeaderSize; k = k + 2)
                    {
                        int index_frame = k / 2 - 1;
                        byte[] array = BitConverter.GetBytes(bmpList[index_frame].iDuration);
                        // When a duration's two low bytes are both zero, the fixed value 0x3e is
                        // written as the low byte instead; LoadGif has already turned a zero
                        // duration into 100.
                        if (array[0] == 0 && array[1] == 0)
                            auOutputBuffer[k] = 0x3e;
                        else
                            auOutputBuffer[k] = array[0];
                        auOutputBuffer[k + 1] = array[1];
                    }
                }
                else
                {
                    // Still images and one-frame GIFs get this fixed four-byte header, with no
                    // per-frame timing.
                    auOutputBuffer[0] = 0x01;
                    auOutputBuffer[1] = 0x00;
                    auOutputBuffer[2] = 0xe8;
                    auOutputBuffer[3] = 0x03;
                }

                //Output Buffer
                strOutPath = MODULE_DIR + "temp.bin";
                if (File.Exists(strOutPath))
                    File.Delete(strOutPath);
                FileStream outFileStream = new FileStream(strOutPath, FileMode.Create);
                // Writes exactly HeaderCount header bytes, then outWidth*outHeight/2 bytes per
                // frame; the spare buffer space left by odd dimensions is never written.
                for (int i = 0; i < HeaderCount; i++)
                    outFileStream.WriteByte(auOutputBuffer[i]);
                for (int i = 0; i < outCount; i++)
                {
                    for (int j = 0; j < outWidth * outHeight / 2; j++)
                    {
                        outFileStream.WriteByte(MergePixelBuffer[i, j]);
                    }
                }
                outFileStream.Close();
            }
            catch (Exception ex)
            {
                strOutPath = "";
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][GetBinaryFile] Exception: " + ex.Message);
            }
            return strOutPath;
        }

        /// <summary>
        /// Pads the binary string to at least four digits, e.g. 5 becomes "0101"; MergePixel only
        /// passes 0..15, so the result is exactly four digits there.
        /// </summary>
        private static string IntToBits(int n)    //转为二进制字符串
        {
            string s = Convert.ToString(n, 2);   //s就是个字符串。这里也可以把2改成8，变成8进制；改成16，变成16进制。
            if (s.Length == 1)
            {
                s = "000" + s;
            }
            else if (s.Length == 2)
            {
                s = "00" + s;
            }
            else if (s.Length == 3)
            {
                s = "0" + s;
            }
            return s;
        }

        /// <summary>
        /// Produces the same packed pixel data as GetBinaryFile, frames back to back, but with no
        /// header, so the frame count and durations are not recorded; it writes the same temp.bin.
        /// </summary>
        public string GetBinaryFile_OnlyData(string strFilePath)
        {
            string strOutPath = "";
            Bitmap bmp = null;
            bool GIF_Flag = false;
            List<FrameInfo> bmpList = null;
            //load Image File
            byte[,] chPixelBuffer = null;
            byte[,] MergePixelBuffer = null;
            try
            {
                if (strFilePath.Contains(".gif") || strFilePath.Contains(".GIF"))
                {
                    GIF_Flag = true;
                    bmpList = LoadGif(strFilePath);
                    chPixelBuffer = new byte[bmpList.Count(), bmpList[0].bmp.Width * bmpList[0].bmp.Height];
                    MergePixelBuffer = new byte[bmpList.Count(), bmpList[0].bmp.Width * bmpList[0].bmp.Height / 2];
                }
                else
                {
                    bmp = new Bitmap(strFilePath);
                    chPixelBuffer = new byte[1, bmp.Width * bmp.Height];
                    MergePixelBuffer = new byte[1, bmp.Width * bmp.Height / 2];
                }

                int outCount = 0;
                int outHeight = 0;
                int outWidth = 0;
                if (GIF_Flag)
                {
                    outCount = bmpList.Count();
                    outHeight = bmpList[0].bmp.Height;
                    outWidth = bmpList[0].bmp.Width;
                    if (outHeight % 2 != 0)
                        outHeight = outHeight - 1;
                    if (outWidth % 2 != 0)
                        outWidth = outWidth - 1;
                }
                else
                {
                    outCount = 1;
                    outHeight = bmp.Height;
                    outWidth = bmp.Width;
                    if (outHeight % 2 != 0)
                        outHeight = outHeight - 1;
                    if (outWidth % 2 != 0)
                        outWidth = outWidth - 1;
                }
                // Get Byte Data
                for (int k = 0; k < outCount; k++)
                {
                    for (int i = outHeight - 1; i >= 0; i--)
                    {
                        for (int j = 0; j < outWidth; j++)
                        {
                            Color color;
                            if (GIF_Flag)
                                color = bmpList[k].bmp.GetPixel(j, i);
                            else
                                color = bmp.GetPixel(j, i);

                            byte pixel = color.R;
                            int index = i * outWidth + j;
                            chPixelBuffer[k, index] = pixel;
                        }
                    }
                    int offset = 0;
                    for (int i = 0; i < outHeight; i++)
                    {
                        for (int j = 0; j < outWidth; j = j + 2)
                        {
                            int index_1 = i * outWidth + j;
                            int index_2 = i * outWidth + (j + 1);
                            //2byte -> 1byte                
                            int result = MergePixel(chPixelBuffer[k, index_1], chPixelBuffer[k, index_2]);
                            byte[] array = BitConverter.GetBytes(result);
                            MergePixelBuffer[k, offset++] = array[0];
                        }
                    }
                }

                if (bmp != null)
                    bmp.Dispose();

                //Output Buffer
                strOutPath = MODULE_DIR + "temp.bin";
                if (File.Exists(strOutPath))
                    File.Delete(strOutPath);
                FileStream outFileStream = new FileStream(strOutPath, FileMode.Create);
                for (int i = 0; i < outCount; i++)
                {
                    for (int j = 0; j < outWidth * outHeight / 2; j++)
                    {
                        outFileStream.WriteByte(MergePixelBuffer[i, j]);
                    }
                }
                outFileStream.Close();
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][GetBinaryFile_OnlyData] Exception: " + ex.Message);
            }
            return strOutPath;
        }        

        /// <summary>
        /// Reduces each 0..255 value to a 4-bit level by dividing by 16, then puts the second pixel
        /// in the high nibble and the first pixel in the low nibble. Example: a first pixel of 200
        /// gives 12 (1100) and a second of 35 gives 2 (0010); "0010"+"1100" = 00101100 = 44.
        /// </summary>
        private int MergePixel(byte bytePixel_1, byte bytePixel_2)
        {
            int int_bytePixel_1 = bytePixel_1 / 16;
            if (int_bytePixel_1 > 15)
                int_bytePixel_1 = 15;
            if (int_bytePixel_1 < 0)
                int_bytePixel_1 = 0;

            int int_bytePixel_2 = bytePixel_2 / 16;
            if (int_bytePixel_2 > 15)
                int_bytePixel_2 = 15;
            if (int_bytePixel_2 < 0)
                int_bytePixel_2 = 0;

            //转二进制字符串
            string string_bytePixel_1 = IntToBits(int_bytePixel_1);
            string string_bytePixel_2 = IntToBits(int_bytePixel_2);
            string mergeString = string_bytePixel_2 + string_bytePixel_1;
            //把字符串转为int
            int mergeResult = Convert.ToInt32(mergeString, 2);
            return mergeResult;
        }

        /// <summary>
        /// The worker thread gets this call's socket, so each request is answered on its own
        /// connection. Conversions run one at a time, since they all write the same temp.bin.
        /// </summary>
        public void Run(Socket socket, XmlInfo xmlInfo)
        {
            // These fields record the latest request only; the thread below uses the captured
            // parameters, so a later Run call does not change what an earlier thread sends.
            m_socket = socket;
            m_xmlInfo = xmlInfo;
            Thread thread = new Thread(() => { lock (m_lock) ThreadRun(xmlInfo, socket); });
            thread.Start();
        }

        /// <summary>
        /// Returns null after logging when the file is missing or decoding fails; the callers index
        /// frame 0 without checking and depend on their own catch.
        /// </summary>
        private List<FrameInfo> LoadGif(string path)
        {
            List<FrameInfo> bmpList = null;
            Image gifImg = null;
            try
            {
                if (!File.Exists(path))
                    throw new IOException("File does not exist");
                // Image.FromFile keeps the file open until gifImg is disposed below, on failure too.
                gifImg = Image.FromFile(path);//从GIF图片文件加载   
                int gifFrameCount = gifImg.GetFrameCount(FrameDimension.Time);
                bmpList = new List<FrameInfo>();
                // Reads the image's duration property as one 4-byte integer per frame, taken at
                // offset 4*i below; a GIF without this property throws here, so the method returns
                // null.
                byte[] duration = gifImg.GetPropertyItem(0x5100).Value;
                for (int i = 0; i < gifFrameCount; i++)
                {
                    gifImg.SelectActiveFrame(FrameDimension.Time, i);
                    FrameInfo info = new FrameInfo();
                    int iValue = BitConverter.ToInt32(duration, 4 * i);
                    // new Bitmap copies the currently selected frame into a bitmap of its own, so
                    // the frames stay usable after gifImg is disposed.
                    info.bmp = new Bitmap(gifImg);
                    // The stored value is multiplied by 10 and zero becomes 100; e.g. a stored 5
                    // gives 50.
                    info.iDuration = iValue * 10;
                    if (info.iDuration == 0)
                        info.iDuration = 100;
                    bmpList.Add(info);
                }
                gifImg.Dispose();
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary_M704][LoadGif] Exception: " + ex.Message);
            }
            finally
            {
                if (gifImg != null)
                    gifImg.Dispose();
            }
            return bmpList;
        }
    }
}
