/*
 * Runs a Windows Forms window that hosts a TCP command server on the loopback address, so local
 * clients can send XML commands and get replies from plugin singletons. The constructor clears the
 * plugin log, builds the form, hides it when "-s" appears in the arguments, then starts the
 * listener. A listener thread accepts connections and starts one background receive thread per
 * client. Each receive thread cuts its byte stream into documents ending at </root>, reads the
 * command id, adjusts image size fields for some device ids, and hands the socket and parsed data
 * to the matching handler. Closing the form closes the newest client and the listening socket,
 * which makes Accept throw and ends the listener loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

namespace BelraRix
{
    /// <summary>
    /// Form that owns the listening socket and a reference to the most recently accepted client;
    /// its Closing handler is the point where both are torn down.
    /// </summary>
    public class BelraRix : Form
    {
        // Define sever`s variable
        /// <summary>
        /// Clients connect to this fixed port.
        /// </summary>
        int m_iPort = 8885;
        /// <summary>
        /// Listening socket bound in InitSocketServer; once Form_Closing closes it, the blocked
        /// Accept call fails and the listener loop breaks.
        /// </summary>
        Socket m_sServer = null;
        /// <summary>
        /// Written by the listener thread on every accept and read by Form_Closing and by the
        /// listener's own failure path.
        /// </summary>
        Socket m_clientSocket = null;

        /// <summary>
        ///  the constructor of form
        /// </summary>
        public BelraRix()
        {
            // Any failure during setup, including a bind failure when the port is already taken,
            // is only logged, so the form still opens, just without a server.
            try
            {
                // Clears the plugin log before anything else in this run writes to it.
                ACLog.getInstance().ClearLog((int)ACLog.eLogType.LT_PLUGIN);

                // InitializeComponent creates the components container that Dispose releases
                // later.
                InitializeComponent();
                // Form_Closing is the handler that releases both sockets when the window closes.
                this.Closing += new CancelEventHandler(this.Form_Closing);

                //Get command line to set window attributes.
                string[] arrCmdLine = Environment.GetCommandLineArgs();
                // Worked example: for arguments "-x -s" after the program path, the loop skips
                // index 0 and builds "-x -s " with a trailing space.
                string strCmdLine = String.Empty;
                for (int i = 0; i < arrCmdLine.Length; i++)
                {
                    if (i == 0)
                        continue;
                    strCmdLine += arrCmdLine[i] + " ";
                }
                // Contains is a substring test on the joined text, so any argument holding "-s",
                // such as "-size", also hides the window.
                if (strCmdLine.Contains("-s"))
                {
                    // Tool-window border, minimized state, no taskbar entry and zero opacity
                    // together keep the form out of sight while its message loop and the server
                    // keep running.
                    this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    WindowState = FormWindowState.Minimized;//窗体最小化.
                    this.ShowInTaskbar = false;//不显示在任务栏
                    Opacity = 0;//窗体透明度
                }

                // The server starts before the AudioSpectrum singleton is created; if binding or
                // listening throws, the catch below skips that creation too.
                InitSocketServer();
                // Called only to create the AudioSpectrum instance at startup; the returned object
                // is not kept.
                AudioSpectrum.getInstance();
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[BelraRix] Exception: " + ex.Message);
            }
        }

        private void InitSocketServer()
        {
            // Initialize the IPEndpoint for the server and listen on port 8885
            IPAddress localhostAddr = IPAddress.Parse("127.0.0.1");
            m_sServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Bind throws if port 8885 on this address is already held; the exception reaches the
            // constructor's catch.
            m_sServer.Bind(new IPEndPoint(localhostAddr, m_iPort));

            //Start listening...
            m_sServer.Listen(10);

            //Create the call back for any client connections..
            System.Threading.Thread th = new Thread(new ThreadStart(ListenClientConnect));
            // This thread is left as a foreground thread, unlike the receive threads, so the
            // process keeps running until m_sServer is closed and Accept fails.
            th.Start();
        }
        /// <summary>
        /// Shutdown can throw on a socket that is already closed or not connected; the empty catch
        /// absorbs that and the finally still calls Close. A null socket is ignored.
        /// </summary>
        private void DestroySocket(Socket socket)
        {
            try
            {
                if (null != socket)
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception) { }
            finally
            {
                if (null != socket)
                {
                    socket.Close();
                }
            }
        }
        /// <summary>
        /// 监听客户端连接
        /// </summary>
        private void ListenClientConnect()
        {
            // Loops until Accept throws, which happens once m_sServer is closed in Form_Closing.
            while (true)
            {
                try
                {
                    m_clientSocket = m_sServer.Accept();
                }
                catch (Exception)
                {
                    // Because the failed Accept assigned nothing, m_clientSocket still holds the
                    // previously accepted client, so that connection is closed here too.
                    DestroySocket(m_clientSocket);
                    break;
                }
                if (null != m_clientSocket)
                {
                    // Each client gets its own receive thread. m_clientSocket only keeps the
                    // latest one; the threads run in the background, so they end with the program.
                    Thread receiveThread = new Thread(ReceiveMessage);
                    receiveThread.IsBackground = true;
                    // The socket goes in as the thread argument, so the receive thread keeps its
                    // own reference after m_clientSocket is replaced by the next accept.
                    receiveThread.Start(m_clientSocket);
                }
            }
        }

        /// <summary>
        /// Reads command_id, vid and pid as integers. Malformed XML throws inside LoadXml before
        /// any field is set, and the catch returns the XmlInfo with the values it started with.
        /// </summary>
        private XmlInfo ParseCommonXmlItems(string strXml)
        {
            XmlInfo xmlInfo = new XmlInfo();
            bool bRes = false;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null XmlResolver keeps LoadXml from resolving external resources, such as a
                // DTD, that the received text refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(strXml);

                XmlNode node;

                // The paths start at the document root, so a command whose outer element is not
                // named root matches nothing and leaves every field as it started.
                node = xmlDoc.SelectSingleNode("/root/command_id");
                // A missing node leaves the field unchanged; a present node with text that is not
                // an integer, such as "12a", makes TryParse write 0 into it.
                if(null != node)
                    bRes = Int32.TryParse(node.InnerText, out xmlInfo.iCmdId);

                node = xmlDoc.SelectSingleNode("/root/vid");
                if (null != node)
                    bRes = Int32.TryParse(node.InnerText, out xmlInfo.iVid);

                node = xmlDoc.SelectSingleNode("/root/pid");
                if (null != node)
                    bRes = Int32.TryParse(node.InnerText, out xmlInfo.iPid);
            }
            catch(Exception)
            {
            }

            return xmlInfo;
        }

        /// <summary>
        /// Runs on one background thread per client, alternating between filling strPending from
        /// the socket and dispatching one complete command from its front. It ends when the peer
        /// closes, a receive fails or any handler throws, closing the socket in each case.
        /// </summary>
        private void ReceiveMessage(Object client)
        {
            Socket clientSocket = (Socket)client;
            // Each client has its own buffer; text read past one command waits for the next.
            Byte[] byteData = new byte[10240];
            // A stateful Decoder holds back a UTF-8 sequence split across two reads and completes
            // it on the next read instead of emitting replacement characters.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[byteData.Length];
            // Decoded text not yet dispatched: a partial command, or one or more complete commands
            // plus the start of the next.
            string strPending = String.Empty;

            while (true)
            {
                try
                {
                    // Pixel amounts subtracted from the multiplied sizes below: this one from
                    // widths in right-to-left font layouts and music info, the next from heights
                    // in top-to-bottom font layouts.
                    int iTrimPixelNoclock5 = 20;
                    int iTrimPixelClock5 = 5;
                    // Reads until a whole command, up to its closing </root>, has arrived. A read
                    // holds at most 10240 bytes: part of a command, or several.
                    if (strPending.IndexOf("</root>") < 0)
                    {
                        // Receive blocks this thread until data arrives; a result of 0 means the
                        // peer closed its side.
                        int bytes = clientSocket.Receive(byteData);
                        if (bytes <= 0)
                        {
                            DestroySocket(clientSocket);
                            break;
                        }
                        strPending += new string(chars, 0, decoder.GetChars(byteData, 0, bytes, chars, 0));
                        continue;
                    }

                    // Worked example: with strPending "<root>a</root><ro", IndexOf gives 7 and
                    // iEnd is 14, so strXml is "<root>a</root>" and "<ro" stays pending.
                    int iEnd = strPending.IndexOf("</root>") + "</root>".Length;
                    string strXml = strPending.Substring(0, iEnd);
                    // Since the </root> check runs before each Receive, a read that brought two
                    // commands dispatches both before the socket is read again.
                    strPending = strPending.Substring(iEnd);
                    // Each command is written to the log in full before it is parsed.
                    ACLog.getInstance().WriteLog(strXml);

                    // The command is parsed twice: once here for the id, then by the chosen
                    // handler's own ParseXml for its fields.
                    XmlInfo xmlInfoCmd = ParseCommonXmlItems(strXml);
                    // An id that matches no case falls to default and is dropped without a reply;
                    // the loop then looks for the next command.
                    switch (xmlInfoCmd.iCmdId)
                    {
                        case (int)ACLog.eCmdId.CID_PLUGIN_LAPTOP_BATTERY:
                            {
                                LaptopBattery.XmlInfo xmlInfo = LaptopBattery.getInstance().ParseXml(strXml);
                                LaptopBattery.getInstance().ResponseLaptopBattery(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_AUDIO_SPECTRUM:
                            {
                                AudioSpectrum.XmlInfo xmlInfo = AudioSpectrum.getInstance().ParseXml(strXml);
                                // Convert.ToBoolean on an int gives false for 0 and true for any
                                // other value, so an iSwitch of 2 also turns the feature on.
                                AudioSpectrum.getInstance().Set(clientSocket, Convert.ToBoolean(xmlInfo.iSwitch));
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_AUDIO_SPECTRUM_RGB:
                            {
                                AudioSpectrum_RGB.XmlInfo xmlInfo = AudioSpectrum_RGB.getInstance().ParseXml(strXml);
                                AudioSpectrum_RGB.getInstance().Set(clientSocket, Convert.ToBoolean(xmlInfo.iSwitch));
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_AUDIO_SPECTRUM_M704:
                            {
                                AudioSpectrum_M704.XmlInfo xmlInfo = AudioSpectrum_M704.getInstance().ParseXml(strXml);
                                AudioSpectrum_M704.getInstance().Set(clientSocket, Convert.ToBoolean(xmlInfo.iSwitch));
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_SAVE_FONT_AS_IMG:
                            {
                                SaveFontAsImage.XmlInfo xmlInfo = SaveFontAsImage.getInstance().ParseXml(strXml);
                                // The limits start as the plain image size; only the three listed
                                // device ids change them, and only for the two listed directions.
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_ORIGIN ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_FOUR_ZONE ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_ONE_ZONE)
                                {
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage.eDirection.DIR_TOP_TO_BOTTOM)
                                    {
                                        xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                        // Worked example: image height 32, top to bottom, gives 32
                                        // * 5 - 5 = 155 while the width stays 32's partner value
                                        // as sent.
                                        xmlInfo.iMaxHeight = (xmlInfo.iImageHeight) * 5 - iTrimPixelClock5;
                                    }
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage.eDirection.DIR_RIGHT_TO_LEFT)
                                    {
                                        // Worked example: image width 16, right to left, gives 16
                                        // * 5 - 20 = 60 while the height stays as sent.
                                        xmlInfo.iMaxWidth = (xmlInfo.iImageWidth) * 5 - iTrimPixelNoclock5;
                                        xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                    }
                                }

                                SaveFontAsImage.getInstance().ResponseBinaryInfo(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_SAVE_FONT_AS_IMG_RGB:
                            {
                                SaveFontAsImage_RGB.XmlInfo xmlInfo = SaveFontAsImage_RGB.getInstance().ParseXml(strXml);
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                // Same sizing rule as the plain font case, checked against the RGB
                                // device ids.
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_ORIGIN ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_FOUR_ZONE ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_ONE_ZONE)
                                {
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage_RGB.eDirection.DIR_TOP_TO_BOTTOM)
                                    {
                                        xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                        xmlInfo.iMaxHeight = (xmlInfo.iImageHeight) * 5 - iTrimPixelClock5;
                                    }
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage_RGB.eDirection.DIR_RIGHT_TO_LEFT)
                                    {
                                        xmlInfo.iMaxWidth = (xmlInfo.iImageWidth) * 5 - iTrimPixelNoclock5;
                                        xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                    }
                                }

                                SaveFontAsImage_RGB.getInstance().ResponseBinaryInfo(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_SAVE_FONT_AS_IMG_M704:
                            {
                                SaveFontAsImage_M704.XmlInfo xmlInfo = SaveFontAsImage_M704.getInstance().ParseXml(strXml);
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                // Same pattern with a factor of 7: height 32 top to bottom gives
                                // 32 * 7 - 5 = 219, width 16 right to left gives 16 * 7 - 20 = 92.
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704 ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704_V2 ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704_V3)
                                {
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage_M704.eDirection.DIR_TOP_TO_BOTTOM)
                                    {
                                        xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                        xmlInfo.iMaxHeight = (xmlInfo.iImageHeight) * 7 - iTrimPixelClock5;
                                    }
                                    if (xmlInfo.iDirection == (int)SaveFontAsImage_M704.eDirection.DIR_RIGHT_TO_LEFT)
                                    {
                                        xmlInfo.iMaxWidth = (xmlInfo.iImageWidth) * 7 - iTrimPixelNoclock5;
                                        xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                    }
                                }

                                SaveFontAsImage_M704.getInstance().ResponseBinaryInfo(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_CONVERT_IMAGE_TO_BINARY:
                            {
                                ConvertImageToBinary.XmlInfo xmlInfo = ConvertImageToBinary.getInstance().ParseXml(strXml);
                                ConvertImageToBinary.getInstance().Run(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_RGB:
                            {
                                ConvertImageToBinary_RGB.XmlInfo xmlInfo = ConvertImageToBinary_RGB.getInstance().ParseXml(strXml);
                                ConvertImageToBinary_RGB.getInstance().Run(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_RGB8x22:
                            {
                                // This id takes the same path as
                                // CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_RGB, using the same parser
                                // and converter.
                                ConvertImageToBinary_RGB.XmlInfo xmlInfo = ConvertImageToBinary_RGB.getInstance().ParseXml(strXml);
                                ConvertImageToBinary_RGB.getInstance().Run(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_M704:
                            {
                                ConvertImageToBinary_M704.XmlInfo xmlInfo = ConvertImageToBinary_M704.getInstance().ParseXml(strXml);
                                ConvertImageToBinary_M704.getInstance().Run(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_WIN_NOTIFICATION:
                            {
                                WinNotification.XmlInfo xmlInfo = WinNotification.getInstance().ParseXml(strXml);
                                WinNotification.getInstance().ResponseWinNotification(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_WIN_NOTIFICATION_RGB:
                            {
                                WinNotification_RGB.XmlInfo xmlInfo = WinNotification_RGB.getInstance().ParseXml(strXml);
                                WinNotification_RGB.getInstance().ResponseWinNotification(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_WIN_NOTIFICATION_M704:
                            {
                                WinNotification_M704.XmlInfo xmlInfo = WinNotification_M704.getInstance().ParseXml(strXml);
                                WinNotification_M704.getInstance().ResponseWinNotification(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_GET_MUSIC_INFO:
                            {
                                MusicInfo.XmlInfo xmlInfo = MusicInfo.getInstance().ParseXml(strXml);
                                // Offsets and limits are reset first, so device ids outside the
                                // list below get zero offsets and the plain image size.
                                xmlInfo.iWidthOffset = 0;
                                xmlInfo.iHeightOffset = 0;
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_ORIGIN ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_FOUR_ZONE ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_ONE_ZONE)
                                {
                                    xmlInfo.iWidthOffset = 6;
                                    xmlInfo.iHeightOffset = 6;
                                    // Only the width grows here: width 16 gives 16 * 5 - 20 = 60,
                                    // and the height stays as sent, with both offsets set to 6.
                                    xmlInfo.iMaxWidth = (xmlInfo.iImageWidth) * 5 - iTrimPixelNoclock5;
                                    xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                }
                                MusicInfo.getInstance().ResponseMusicInfo(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_GET_MUSIC_INFO_RGB:
                            {
                                MusicInfo_RGB.XmlInfo xmlInfo = MusicInfo_RGB.getInstance().ParseXml(strXml);
                                xmlInfo.iWidthOffset = 0;
                                xmlInfo.iHeightOffset = 0;
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_ORIGIN ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_FOUR_ZONE ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_RGB_ONE_ZONE)
                                {
                                    xmlInfo.iWidthOffset = 6;
                                    xmlInfo.iHeightOffset = 6;
                                    // Same rule for the RGB device ids: width 20 gives 20 * 5 - 20
                                    // = 80.
                                    xmlInfo.iMaxWidth = (xmlInfo.iImageWidth * 5) - iTrimPixelNoclock5;
                                    xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                }
                                MusicInfo_RGB.getInstance().ResponseMusicInfo(clientSocket, xmlInfo);
                                break;
                            }
                        case (int)ACLog.eCmdId.CID_PLUGIN_GET_MUSIC_INFO_M704:
                            {
                                MusicInfo_M704.XmlInfo xmlInfo = MusicInfo_M704.getInstance().ParseXml(strXml);
                                xmlInfo.iWidthOffset = 0;
                                xmlInfo.iHeightOffset = 0;
                                xmlInfo.iMaxWidth = xmlInfo.iImageWidth;
                                xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                if (xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704 ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704_V2 ||
                                    xmlInfo.iPid == (int)ACLog.ePidDevice.PID_DEVICE_M704_V3)
                                {
                                    xmlInfo.iWidthOffset = 6;
                                    xmlInfo.iHeightOffset = 6;
                                    // For these device ids the width is 16 * 5 - 20 = 60 for an
                                    // image width of 16, with both offsets set to 6.
                                    xmlInfo.iMaxWidth = (xmlInfo.iImageWidth) * 5 - iTrimPixelNoclock5;
                                    xmlInfo.iMaxHeight = xmlInfo.iImageHeight;
                                }
                                MusicInfo_M704.getInstance().ResponseMusicInfo(clientSocket, xmlInfo);
                                break;
                            }
                        default: 
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception from parsing, a handler or the socket ends only this client:
                    // its socket is closed and the thread returns, while other clients keep
                    // running.
                    DestroySocket(clientSocket);
                    break;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_Closing(object sender, CancelEventArgs e)
        {
            // Closes the newest client first, then the listening socket; the listener thread's
            // Accept then fails and its loop ends.
            try
            {
                try
                {
                    // Only the last accepted client is closed here. Earlier clients are closed by
                    // their own receive threads when their reads fail, or when the program ends.
                    if (null != m_clientSocket)
                    {
                        m_clientSocket.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (Exception) { }
                finally
                {
                    if (null != m_clientSocket)
                    {
                        m_clientSocket.Close();
                        // Each Close here is followed by a 100 ms pause on the UI thread before
                        // closing continues.
                        System.Threading.Thread.Sleep(100);
                    }
                }
                if (null != m_sServer)
                {
                    // Shutdown on a listening socket that has no connection can throw; the catch
                    // absorbs it and the finally still closes the socket.
                    m_sServer.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception) { }
            finally
            {
                if (null != m_sServer)
                {
                    m_sServer.Close();
                    System.Threading.Thread.Sleep(100);
                }
                // Raises the form's Closed event from inside Closing, after both sockets are
                // closed, whether or not a step above threw.
                base.OnClosed(e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the container made in InitializeComponent only on an explicit Dispose, not
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "BelraRix";
        }

        #endregion
    }
}
