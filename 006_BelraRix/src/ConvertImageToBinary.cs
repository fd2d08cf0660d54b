/*
 * Converts a still image or a GIF into a binary file that keeps four bits of each pixel's red
 * channel, two pixels per byte, and reports the file's path back over a socket as XML. ParseXml
 * reads a request into XmlInfo. Run starts a thread that takes a shared lock and calls ThreadRun.
 * ThreadRun converts the image with GetBinaryFile, puts the resulting path into the same XmlInfo,
 * and sends the reply built by GenerateXml. GIF frames and their delays come from LoadGif, and
 * MergePixel packs each pixel pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace BelraRix
{
	internal class ConvertImageToBinary
	{
		/// <summary>
		/// Request and reply fields. ParseXml fills them and GenerateXml writes them out;
		/// strFilePath holds the image path on input and, after ThreadRun, the binary path.
		/// </summary>
		public class XmlInfo
		{
			public int iCmdId = 0;
			public int iVid = 0;
			public int iPid = 0;
			public string strFilePath = string.Empty;
            public string strDeviceSN = string.Empty;
        }

		/// <summary>
		/// One decoded GIF frame, with its delay in milliseconds as set by LoadGif.
		/// </summary>
		private class FrameInfo
		{
			public Bitmap bmp;
			public int iDuration;
		}

		private static ConvertImageToBinary m_instance;

		/// <summary>
		/// Creates the instance on first call. Because the constructor also stores itself in
		/// m_instance, any later direct construction replaces the instance returned here.
		/// </summary>
		public static ConvertImageToBinary getInstance()
		{
			if (m_instance == null)
				m_instance = new ConvertImageToBinary();
			return m_instance;
		}

        private Socket m_socket = null;
        private XmlInfo m_xmlInfo = null;
        private readonly object m_lock = new object();
        /// <summary>
        /// Both conversion methods write temp.bin into this folder under the common application
        /// data directory, which is why Run threads take m_lock.
        /// </summary>
        private string MODULE_DIR = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ASUS\ArmourySDK\Keyboard\";

        public ConvertImageToBinary()
		{
			m_instance = this;
		}

		/// <summary>
		/// A missing node leaves its field at the default. A non-numeric id, vid or pid becomes 0
		/// because TryParse writes 0 when it fails. Only XML that fails to load or query returns
		/// null, after logging.
		/// </summary>
		public XmlInfo ParseXml(string strXml)
		{
			XmlInfo xmlInfo = new XmlInfo();
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(strXml);
				XmlNode cmdIdNode = xmlDoc.SelectSingleNode(@"/root/command_id");
				if (cmdIdNode != null)
					Int32.TryParse(cmdIdNode.InnerText, out xmlInfo.iCmdId);
				XmlNode vidNode = xmlDoc.SelectSingleNode(@"/root/vid");
				if (vidNode != null)
					Int32.TryParse(vidNode.InnerText, out xmlInfo.iVid);
				XmlNode  pidNode = xmlDoc.SelectSingleNode(@"/root/pid");
				if (pidNode != null)
					Int32.TryParse(pidNode.InnerText, out xmlInfo.iPid);
                XmlNode deviceSN = xmlDoc.SelectSingleNode(@"/root/device_sn");
                if (deviceSN != null)
                    xmlInfo.strDeviceSN = deviceSN.InnerText;
                else
                    xmlInfo.strDeviceSN = "";

                // An absent image_path leaves strFilePath empty, so the later Bitmap load throws
                // and GetBinaryFile returns an empty path.
                XmlNode  filePathNode = xmlDoc.SelectSingleNode(@"/root/image_path");
				if (filePathNode != null)
					xmlInfo.strFilePath = filePathNode.InnerText;
			}
			catch (Exception e)
			{
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][ParseXml] Exception: " + e.Message);
				return null;
			}
			return xmlInfo;
		}

		/// <summary>
		/// Emits command_id, vid, pid, an optional sn and binary_path, in that order. On any
		/// exception it logs and returns an empty string, which ThreadRun still encodes and sends.
		/// </summary>
		private string GenerateXml(XmlInfo xmlInfo)
		{
			try
			{
				string strXml = "";
				XmlDocument xmlReturn = new XmlDocument();
				XmlDeclaration xmlDeclaration = xmlReturn.CreateXmlDeclaration("1.0", "UTF-8", "no");
				// The document is still empty here, so DocumentElement is null and InsertBefore
				// with a null reference appends the declaration, leaving it ahead of root.
				XmlElement rootXD = xmlReturn.DocumentElement;
				xmlReturn.InsertBefore(xmlDeclaration, rootXD);
				XmlElement root = xmlReturn.CreateElement(string.Empty, "root", string.Empty);
				xmlReturn.AppendChild(root);

				XmlElement cmdId = xmlReturn.CreateElement(string.Empty, "command_id", string.Empty);
				XmlText cmdIdText = xmlReturn.CreateTextNode(xmlInfo.iCmdId.ToString());
				cmdId.AppendChild(cmdIdText);
				root.AppendChild(cmdId);
				XmlElement vid = xmlReturn.CreateElement(string.Empty, "vid", string.Empty);
				XmlText vidText = xmlReturn.CreateTextNode(xmlInfo.iVid.ToString());
				vid.AppendChild(vidText);
				root.AppendChild(vid);
				XmlElement pid = xmlReturn.CreateElement(string.Empty, "pid", string.Empty);
				XmlText pidText = xmlReturn.CreateTextNode(xmlInfo.iPid.ToString());
				pid.AppendChild(pidText);
				root.AppendChild(pid);

				// The serial goes back under the element name sn rather than device_sn. It is left
				// out when empty or equal to the twelve-zero string.
				if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
				{
					XmlElement sn = xmlReturn.CreateElement(string.Empty, "sn", string.Empty);
					XmlText snText = xmlReturn.CreateTextNode(xmlInfo.strDeviceSN);
					sn.AppendChild(snText);
					root.AppendChild(sn);
				}

				XmlElement binaryPath = xmlReturn.CreateElement(string.Empty, "binary_path", string.Empty);
				XmlText binaryPathText = xmlReturn.CreateTextNode(xmlInfo.strFilePath);
				binaryPath.AppendChild(binaryPathText);
				root.AppendChild(binaryPath);
				
				strXml = xmlReturn.OuterXml;
				ACLog.getInstance().WriteLog(strXml);
				return strXml;
			}
			catch (Exception e)
			{
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][GenerateXml] Exception: " + e.Message);
				return "";
			}
		}

		/// <summary>
		/// obj must be an XmlInfo. Its strFilePath is overwritten with the binary path, so a failed
		/// conversion produces a reply with an empty binary_path rather than no reply. Sending
		/// happens only on a connected socket, and exceptions are logged and swallowed.
		/// </summary>
		public void ThreadRun(object obj, Socket socket)
		{
			try
			{
				XmlInfo xmlInfo = (XmlInfo)(obj);
                string binPath = GetBinaryFile(xmlInfo.strFilePath);
                xmlInfo.strFilePath = binPath;

                string strXml = GenerateXml(xmlInfo);
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][ThreadRun] " + strXml);
				byte[] bytData = Encoding.UTF8.GetBytes(strXml);
				if (socket == null)
					ACLog.getInstance().WriteLog("[ConvertImageToBinary][ThreadRun] Socket = null");
				if (socket.Connected == false)
					ACLog.getInstance().WriteLog("[ConvertImageToBinary][ThreadRun] Socket Connected = FALSE");
				if (socket != null && socket.Connected)
					socket.Send(bytData, bytData.Length, SocketFlags.None);
			}
			catch (Exception e)
			{
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][ThreadRun] Exception: " + e.Message);
			}
		}

		/// <summary>
		/// Writes the header plus packed frames and returns the output path. It returns an empty
		/// string if any step fails.
		/// </summary>
		public string GetBinaryFile(string strFilePath)
		{
			int iBinaryStartSize = 4;
			// For a GIF with n frames this becomes 2 bytes for the count plus 2 per frame.
			int iBinaryStartSizeGIF = 0;	// x2
			string strResult = "";
			Bitmap bmp = null;
			List<FrameInfo> gifBmpList = null;
			byte[,] bytFrame_1_Pixel = null;
			byte[,] bytFrame_2_Pixel = null;
			bool bGif = false;
			byte[] bytStart = null;

			try
			{
				// Only all-lowercase or all-uppercase ".gif" anywhere in the path selects the GIF
				// route; every other path goes to the Bitmap constructor.
				if(strFilePath.Contains(".gif") || strFilePath.Contains(".GIF"))
				{
					bGif = true;
					gifBmpList = LoadGif(strFilePath);
					iBinaryStartSizeGIF = (gifBmpList.Count() + 1) * 2;
					// Buffers are sized from the first frame, and every frame is read with those
					// dimensions. After an odd-size trim, the tail of each row of the buffer
					// simply stays unused.
					bytFrame_1_Pixel = new byte[gifBmpList.Count(), gifBmpList[0].bmp.Width * gifBmpList[0].bmp.Height];
					bytFrame_2_Pixel = new byte[gifBmpList.Count(), gifBmpList[0].bmp.Width * gifBmpList[0].bmp.Height / 2];
				}
				else
				{
					bmp = new Bitmap(strFilePath);
					bytFrame_1_Pixel = new byte[1, bmp.Width * bmp.Height];
					bytFrame_2_Pixel = new byte[1, bmp.Width * bmp.Height / 2];
				}

				int iFrameCount = 0;
				int iHeight = 0;
				int iWidth = 0;
				int iStartSize = 0;
				if (bGif)
				{
					iFrameCount = gifBmpList.Count();
					iHeight = gifBmpList[0].bmp.Height;
					iWidth = gifBmpList[0].bmp.Width;
					// An odd width or height drops its last column or row so pixels pair evenly; a
					// 65x33 image is processed as 64x32.
					if (iHeight % 2 != 0)
						iHeight--;
					if (iWidth % 2 != 0)
						iWidth--;  
					if (iFrameCount == 1)
						iStartSize = iBinaryStartSize;
					else
						iStartSize = iBinaryStartSizeGIF;
					bytStart = new byte[iStartSize];
				}
				else
				{
					iFrameCount = 1;
					iHeight = bmp.Height;
					iWidth = bmp.Width;
					if (iHeight % 2 != 0)
						iHeight--;
					if (iWidth % 2 != 0)
						iWidth--;
					iStartSize = iBinaryStartSize;
					bytStart = new byte[iStartSize];
				}
				
				for (int i=0;i< iFrameCount;i++)
				{
					// The stored index depends only on j and k, so visiting rows in this order
					// does not change the result. The buffer ends up row-major with row 0 at the
					// top of the image.
					for(int j= iHeight - 1; j>=0 ;j--)	// from left to right, bottom to top
					{
						for (int k=0; k<iWidth;k++ )
						{
							Color color = Color.FromArgb(0, 0, 0);

							if(bGif)
								color = gifBmpList[i].bmp.GetPixel(k, j);
							else
								color = bmp.GetPixel(k, j);

							// Only the red channel is kept; green and blue are ignored.
							byte bytPixel = color.R;
							int iIndex = j * iWidth + k;
							bytFrame_1_Pixel[i, iIndex] = bytPixel;
						}
					}

					// iPacked advances once per pixel pair, so each frame fills iWidth*iHeight/2
					// bytes, e.g. 2048 bytes for 64x64.
					int iPacked = 0;
					for (int l = 0; l < iHeight; l++)	// from left to right bottom to top
					{
						for (int m = 0; m < iWidth; m += 2)
						{
							int iIndex0 = l * iWidth + m;
							int iIndex1 = l * iWidth + m + 1;
							int iBinaryDigitPixel = MergePixel(bytFrame_1_Pixel[i, iIndex0], bytFrame_1_Pixel[i, iIndex1]);

							// MergePixel returns 0..255, so on a little-endian machine the first
							// byte from BitConverter holds the whole value.
							byte[] bytFile = BitConverter.GetBytes(iBinaryDigitPixel);
							bytFrame_2_Pixel[i, iPacked++] = bytFile[0];
						}
					}
				}

				// The header loop below still reads iDuration after the bitmaps are disposed; that
				// is an int field and stays valid.
				if(bmp!=null)
					bmp.Dispose();
				if (gifBmpList != null)
					foreach (FrameInfo frame in gifBmpList)
						frame.bmp.Dispose();

				// A single-frame GIF takes the else branch and gets the same fixed four-byte
				// header as a still image, matching its bytStart, which was sized with
				// iBinaryStartSize.
				if(bGif && iFrameCount>1)
				{
					// Only the low 16 bits of the count and of each duration are written. With
					// three frames, bytes 0-1 hold 3, and i = 2, 4, 6 map through x = i/2 - 1 to
					// frames 0, 1, 2, giving an 8-byte header.
					byte[] bytInt32Frame = BitConverter.GetBytes(iFrameCount);
					bytStart[0] = bytInt32Frame[0];
					bytStart[1] = bytInt32Frame[1];

					for (int i = 2; i < iBinaryStartSizeGIF; i+=2)
					{
						int x = i / 2 - 1;
						byte [] bytInt32Duration = BitConverter.GetBytes(gifBmpList[x].iDuration);
						// LoadGif turns a zero delay into 100, so this case arises when a
						// duration's low 16 bits are zero, such as 65536 ms. The low byte then
						// becomes 0x3E and the high byte stays 0.
						if (bytInt32Duration[0] == 0 && bytInt32Duration[1] == 0)
							bytStart[i] = 0x3E;
						else
							bytStart[i] = bytInt32Duration[0];
						bytStart[i + 1] = bytInt32Duration[1];
					}
				}
				else
				{
					bytStart[0] = 0x01;
					bytStart[1] = 0x00;
					bytStart[2] = 0xE8;
					bytStart[3] = 0x03;
				}

				// Every call reuses this one file name and deletes the earlier output first.
				strResult = MODULE_DIR + "temp.bin";
				if (File.Exists(strResult))
					File.Delete(strResult);

				FileStream fileStream = new FileStream(strResult, FileMode.Create);
				for (int i = 0; i < iStartSize; i++)
				{
					fileStream.WriteByte(bytStart[i]);
				}

				// Frames follow the header back to back with no separators, so the file size is
				// the header length plus frames × iWidth × iHeight / 2.
				for (int k = 0; k < iFrameCount; k++)
				{
					for (int i = 0; i < iWidth * iHeight / 2; i++)	// from left to right bottom to top
					{
						fileStream.WriteByte(bytFrame_2_Pixel[k, i]);
					}
				}
				
				fileStream.Close();
			}
			catch (Exception e)
			{
				strResult = "";
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][GetBinaryFile] Exception: " + e.Message);
			}

			return strResult;
		}

        /// <summary>
        /// Uses the same decoding, trimming and packing as GetBinaryFile, but writes only the
        /// packed frames, with no header, to the same temp.bin.
        /// </summary>
        public string GetBinaryFile_OnlyData(string strFilePath)
        {
            string strResult = "";
            Bitmap bmp = null;
            List<FrameInfo> gifBmpList = null;
            byte[,] bytFrame_1_Pixel = null;
            byte[,] bytFrame_2_Pixel = null;
            bool bGif = false;

            try
            {
                if (strFilePath.Contains(".gif") || strFilePath.Contains(".GIF"))
                {
                    bGif = true;
                    gifBmpList = LoadGif(strFilePath);
                    bytFrame_1_Pixel = new byte[gifBmpList.Count(), gifBmpList[0].bmp.Width * gifBmpList[0].bmp.Height];
                    bytFrame_2_Pixel = new byte[gifBmpList.Count(), gifBmpList[0].bmp.Width * gifBmpList[0].bmp.Height / 2];
                    
                }
                else
                {
                    bmp = new Bitmap(strFilePath);
                    bytFrame_1_Pixel = new byte[1, bmp.Width * bmp.Height];
                    bytFrame_2_Pixel = new byte[1, bmp.Width * bmp.Height / 2];
                }

                int iFrameCount = 0;
                int iHeight = 0;
                int iWidth = 0;

                if (bGif)
                {
                    iFrameCount = gifBmpList.Count();
                    iHeight = gifBmpList[0].bmp.Height;
                    iWidth = gifBmpList[0].bmp.Width;
                    if (iHeight % 2 != 0)
                        iHeight--;
                    if (iWidth % 2 != 0)
                        iWidth--;
                }
                else
                {
                    iFrameCount = 1;
                    iHeight = bmp.Height;
                    iWidth = bmp.Width;
                    if (iHeight % 2 != 0)
                        iHeight--;
                    if (iWidth % 2 != 0)
                        iWidth--;
                }

                for (int i = 0; i < iFrameCount; i++)
                {
                    for (int j = iHeight - 1; j >= 0; j--)   // from left to right, bottom to top
                    {
                        for (int k = 0; k < iWidth; k++)
                        {
                            Color color = Color.FromArgb(0, 0, 0);

                            if (bGif)
                                color = gifBmpList[i].bmp.GetPixel(k, j);
                            else
                                color = bmp.GetPixel(k, j);

                            byte bytPixel = color.R;
                            int iIndex = j * iWidth + k;
                            bytFrame_1_Pixel[i, iIndex] = bytPixel;
                        }
                    }

                    int iPacked = 0;
                    for (int l = 0; l < iHeight; l++)   // from left to right bottom to top
                    {
                        for (int m = 0; m < iWidth; m += 2)
                        {
                            int iIndex0 = l * iWidth + m;
                            int iIndex1 = l * iWidth + m + 1;
                            int iBinaryDigitPixel = MergePixel(bytFrame_1_Pixel[i, iIndex0], bytFrame_1_Pixel[i, iIndex1]);

                            byte[] bytFile = BitConverter.GetBytes(iBinaryDigitPixel);
                            bytFrame_2_Pixel[i, iPacked++] = bytFile[0];
                        }
                    }
                }

                if (bmp != null)
                    bmp.Dispose();

                strResult = MODULE_DIR + "temp.bin";
                if (File.Exists(strResult))
                    File.Delete(strResult);

                FileStream fileStream = new FileStream(strResult, FileMode.Create);

                for (int k = 0; k < iFrameCount; k++)
                {
                    for (int i = 0; i < iWidth * iHeight / 2; i++)   // from left to right bottom to top
                    {
                        fileStream.WriteByte(bytFrame_2_Pixel[k, i]);
                    }
                }

                fileStream.Close();
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[ConvertImageToBinary][GetBinaryFile_OnlyData] Exception: " + e.Message);
            }

            return strResult;
        }

        /// <summary>
        /// The worker thread gets this call's socket, so each request is answered on its own
        /// connection. Conversions run one at a time, since they all write the same temp.bin.
        /// </summary>
        public void Run(Socket socket, XmlInfo xmlInfo)
		{
			// These fields only record the latest request. The thread uses the captured
			// parameters, so a later Run cannot redirect an earlier reply.
			m_socket = socket;
			m_xmlInfo = xmlInfo;
			// Threads waiting on m_lock are not released in a guaranteed order, so queued requests
			// may finish out of arrival order.
			Thread thread = new Thread(() => { lock (m_lock) ThreadRun(xmlInfo, socket); });
			thread.Start();
		}

		/// <summary>
		/// Left-pads the binary text to four digits; 5 gives "0101". MergePixel passes only 0..15,
		/// so the result is always four characters.
		/// </summary>
		private static string IntToBits(int n)
		{
			string s = Convert.ToString(n, 2);
			if (s.Length == 1)
			{
				s = "000" + s;
			}
			else if(s.Length == 2)
			{
				s = "00" + s;
			}
			else if(s.Length == 3)
			{
				s = "0" + s;
			}

			return s;
		}

		/// <summary>
		/// Dividing by 16 keeps each byte's top four bits (0..15), and the second pixel becomes the
		/// high nibble. Example: 240 and 48 give 15 and 3, which become "0011" + "1111" =
		/// "00111111" = 63.
		/// </summary>
		private int MergePixel(byte bytePixel_1,byte bytePixel_2)
		{
			int iPixel1 = bytePixel_1 / 16;
			if (iPixel1 > 15)
				iPixel1 = 15;
			if (iPixel1 < 0)
				iPixel1 = 0;

			int iPixel2 = bytePixel_2 / 16;
			if (iPixel2 > 15)
				iPixel2 = 15;
			if (iPixel2 < 0)
				iPixel2 = 0;

			string strBits1 = IntToBits(iPixel1);
			string strBits2 = IntToBits(iPixel2);
			string strBits = strBits2 + strBits1;
			int iValue = Convert.ToInt32(strBits, 2);

			return iValue;
		}

		/// <summary>
		/// Returns one FrameInfo per frame in time order. On an exception it logs and returns null,
		/// or a partial list if some frames were already added. A null list makes GetBinaryFile's
		/// Count call throw, and its catch then returns an empty path.
		/// </summary>
		private List<FrameInfo> LoadGif(string path)
		{
			List<FrameInfo> listBmpBackup = null;
			Image gif = null;
			try
			{
				if (!File.Exists(path))
					throw new IOException("File does not exist");
				gif = Image.FromFile(path);
				var gifFrames = gif.GetFrameCount(FrameDimension.Time);
				listBmpBackup = new List<FrameInfo>();

				// 0x5100 is the GDI+ frame-delay property: four bytes per frame, in hundredths of
				// a second, read at offset 4*frame. A GIF without it throws here.
				var times = gif.GetPropertyItem(0x5100).Value;

				for (var frame = 0; frame < gifFrames; frame++)
				{
					FrameInfo obj = new FrameInfo();
					var duration = BitConverter.ToInt32(times, 4 * frame);
					gif.SelectActiveFrame(FrameDimension.Time, frame);
					// Copies the selected frame into its own bitmap so it stays usable after gif
					// is disposed.
					obj.bmp = new Bitmap(gif);
					// Hundredths become milliseconds, e.g. 5 becomes 50. A zero delay is stored as
					// 100.
					obj.iDuration = duration * 10;
					if (obj.iDuration == 0)
						obj.iDuration = 100;
					listBmpBackup.Add(obj);
				}

				gif.Dispose();
			}
			catch (Exception e)
			{
				ACLog.getInstance().WriteLog("[ConvertImageToBinary][LoadGif] Exception: " + e.Message);
			}
			finally
			{
				if (gif != null)
					gif.Dispose();
			}

			return listBmpBackup;
		}
	}
}
