/*
 * Captures what the default output device is playing through a WASAPI loopback device of the BASS
 * library. On each timer tick it turns the FFT of that audio into 32 band levels of one byte each
 * and sends them over a caller's socket in an XML message built from the request last parsed.
 * ParseXml stores that request, and Set stores the socket and on/off switch, restarts BASS and
 * WASAPI, starts or stops the timer and a polling thread, and sends a close response when switched
 * off. The polling thread follows changes of the default output device and reinitializes capture
 * on the new one. The timer handler, the polling thread and Set all act on the same BASS state and
 * fields, and a tick sends nothing until ParseXml has succeeded once.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Threading;
using System.Media;
using System.Windows;
using Un4seen.Bass;
using Un4seen.BassWasapi;


namespace BelraRix
{
    /// <summary>
    /// The one instance is reached through getInstance; the constructor also stores itself as the
    /// instance, so constructing directly replaces the stored one.
    /// </summary>
    class AudioSpectrum_RGB
    {
        #region Singleton
        static AudioSpectrum_RGB m_instance;
        /// <summary>
        /// The first call constructs the object, which runs Init and queries the BASS devices;
        /// later calls return that same object.
        /// </summary>
        public static AudioSpectrum_RGB getInstance()
        {
            if (m_instance == null) m_instance = new AudioSpectrum_RGB();
            return m_instance;
        }
        #endregion

        #region Member variable

        /// <summary>
        /// Fields read from a request by ParseXml and written back by the two Generate methods;
        /// strSpectrum carries the band levels as one character per byte.
        /// </summary>
        public class XmlInfo
        {
            public int iVid;
            public int iPid;
            public int iCmdId;
            public int iCycleTime;
            public int iSwitch;
            public string strSpectrum = string.Empty;
            public string strDeviceSN = string.Empty;
            public XmlInfo() { }
        };

        /// <summary>
        /// Raises AudioSpectrum_Tick every m_iInterval ms once Set starts it; System.Timers.Timer
        /// raises Elapsed on pool threads, so ticks can overlap, which the tick guards against.
        /// </summary>
        private System.Timers.Timer tAudioSpectrum = null;                      // Timer

        /// <summary>
        /// Set only starts a new polling thread while this is null, and the thread sets it back to
        /// null as it exits.
        /// </summary>
        private Thread m_ScanThread = null;                                     // 掃描音訊裝置 Thread
        private bool m_bScanThreadFlag = false;                                 // 掃描音訊裝置 Flag

        private XmlInfo m_xmlInfo = null;                                       // XML
        private Socket m_socket = null;

        /// <summary>
        /// Set by Init and the polling thread to the enabled loopback device matching the default
        /// BASS output; the name detects a device change, the index is passed to BASS_WASAPI_Init.
        /// With no match they stay "" and 0.
        /// </summary>
        private string m_strDefaultAudioName = "";                              // 預設音訊裝置名稱
        private int m_iDefaultAudioIndex = 0;                                   // 預設音訊裝置序號

        private bool m_bSwitch = false;

        /// <summary>
        /// Also the lock object that keeps ticks from running at the same time.
        /// </summary>
        private List<byte> m_spectrumDataList = new List<byte>();

        /// <summary>
        /// Holds the 1024 magnitudes that BASS_DATA_FFT2048 returns, half the 2048-sample FFT size.
        /// </summary>
        private float[] m_fFFT = new float[1024];
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as native WASAPI code calls
        /// it.
        /// </summary>
        private WASAPIPROC m_wasapiProc = null;

        private int m_iLastlevel = 0;

        /// <summary>
        /// Incremented on each tick whose nonzero level equals the previous tick's exactly.
        /// </summary>
        private int m_iHanctr = 0;

        /// <summary>
        /// Number of bands per message; the band edges in the tick are derived from it.
        /// </summary>
        private int m_iSpectrumLines = 32;
        /// <summary>
        /// Timer period in ms; the polling thread sleeps this plus 50 (110 ms) and Set waits this
        /// plus 2000 (2060 ms) for the thread to stop.
        /// </summary>
        private int m_iInterval = 60;

        #endregion

        #region Constructor
        public AudioSpectrum_RGB()
        {
            m_instance = this;
            Init();
        }
        #endregion

        #region Private method
        /// <summary>
        /// Prepares the stopped timer and callback and finds the default loopback device; a failure
        /// is only logged, leaving the default name "" and index 0.
        /// </summary>
        private void Init()
        {
            try
            {
                bool bResult = false;
                string strDefaultAudioDriver = "";

                // 初始化
                tAudioSpectrum = new System.Timers.Timer();
                tAudioSpectrum.Elapsed += new System.Timers.ElapsedEventHandler(AudioSpectrum_Tick);
                tAudioSpectrum.Interval = m_iInterval;
                tAudioSpectrum.Stop();

                m_wasapiProc = new WASAPIPROC(Process);

                // 設備資訊
                BASS_DEVICEINFO[] bassDeviceInfo = Bass.BASS_GetDeviceInfos();
                // The BASS driver string of the default output is what the WASAPI device ids are
                // matched against below.
                for (int i = 0; i < bassDeviceInfo.Length; i++)
                {
                    if (bassDeviceInfo[i].IsDefault)
                    {
                        strDefaultAudioDriver = bassDeviceInfo[i].driver;
                        break;
                    }
                }

                // 音訊
                BASS_WASAPI_DEVICEINFO[] iDevCount = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                int iCount = BassWasapi.BASS_WASAPI_GetDeviceCount();

                // The info array is indexed with the separately queried count, so both calls must
                // describe the same device list.
                for (int i = 0; i < iCount; i++)
                {
                    BASS_WASAPI_DEVICEINFO devInfo = iDevCount[i];

                    // Only loopback entries qualify, since those capture what plays on an output
                    // device.
                    if (devInfo.IsEnabled && devInfo.IsLoopback)
                    {
                        if (strDefaultAudioDriver.Equals(devInfo.id))
                        {
                            m_strDefaultAudioName = devInfo.name;
                            m_iDefaultAudioIndex = i;
                            ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Init] Audio Device: " + m_strDefaultAudioName);
                            ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Init] Audio Device Index: " + m_iDefaultAudioIndex.ToString());
                            break;
                        }
                    }
                }

                // Passing false sets the number of BASS update threads to zero, so BASS does not
                // update playback channels on its own threads; data comes in through WASAPI
                // capture.
                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_UPDATETHREADS, false);
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Init] Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Polls every 110 ms while m_bScanThreadFlag is set, repeating Init's device search. When
        /// the matched name differs from the stored one, it stores the new name and index and
        /// restarts BASS and WASAPI capture on that device. If no loopback device matches, the name
        /// becomes "", which also counts as a change and restarts capture on index 0.
        /// </summary>
        private void ScanAudioThread()
        {
            try
            {
                while (m_bScanThreadFlag)
                {
                    string strDeviceDriver = "";
                    string strDefaultAudioName = "";
                    int iDefaultAudioIndex = 0;

                    // 設備資訊
                    BASS_DEVICEINFO[] bassDeviceInfo = Bass.BASS_GetDeviceInfos();
                    for (int i = 0; i < bassDeviceInfo.Length; i++)
                    {
                        if (bassDeviceInfo[i].IsDefault)
                        {
                            strDeviceDriver = bassDeviceInfo[i].driver;
                            break;
                        }
                    }

                    // 音訊
                    BASS_WASAPI_DEVICEINFO[] iDevCount = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                    int iCount = BassWasapi.BASS_WASAPI_GetDeviceCount();

                    for (int i = 0; i < iCount; i++)
                    {
                        BASS_WASAPI_DEVICEINFO devInfo = iDevCount[i];

                        if (devInfo.IsEnabled && devInfo.IsLoopback)
                        {
                            if (strDeviceDriver.Equals(devInfo.id))
                            {
                                strDefaultAudioName = devInfo.name;
                                iDefaultAudioIndex = i;
                                break;
                            }
                        }
                    }

                    // Devices are compared by name, so a new index with the same name does not
                    // trigger a restart.
                    if (!strDefaultAudioName.Equals(m_strDefaultAudioName))
                    {
                        m_strDefaultAudioName = strDefaultAudioName;
                        m_iDefaultAudioIndex = iDefaultAudioIndex;

                        // Stopping and freeing first means the following BASS_Init does not find
                        // the library already initialized.
                        BassWasapi.BASS_WASAPI_Stop(true);
                        Free();

                        // setup bass dll, internal update thread (only needed for the recording)
                        bool bResult = Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
                        if (!bResult) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Init] BASS_Init = FALSE");

                        // setup the bassflags for the rendering device and it's speed
                        // Added flag BASS_WASAPI_BUFFER to see if it reduces output latency
                        // While it does reduce some flicker entirely, it does not stop it.
                        BASSWASAPIInit flags = BASSWASAPIInit.BASS_WASAPI_BUFFER;
                        // call the init
                        bResult = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, flags, 1f, 0.05f, m_wasapiProc, IntPtr.Zero);
                        // Capture starts only if init succeeded; otherwise the failure is logged,
                        // the new name stays stored, and no retry happens until the name changes
                        // again.
                        if (bResult)
                        {
                            BassWasapi.BASS_WASAPI_Start();
                        }
                        else ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Init] BASS_WASAPI_Init = FALSE");

                        ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][ScanAudioThread] Audio Device: " + strDefaultAudioName);
                        ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][ScanAudioThread] Audio Device Index: " + iDefaultAudioIndex.ToString());
                    }

                    // Checking here ends the loop right after a restart without first sleeping
                    // another 110 ms.
                    if (!m_bScanThreadFlag)
                    {
                        break;
                    }

                    Thread.Sleep(m_iInterval + 50);
                }

                // Clearing the field on exit, an exception's too, tells Set that a new scan
                // thread may be started.
                m_ScanThread = null;
            }
            catch (Exception e)
            {
                m_ScanThread = null;
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][ScanAudioThread] Exception: " + e.Message);
            }
        }

        /// <summary>
        /// WASAPI callback that accepts every captured block by returning its full length; the tick
        /// reads the buffered data with GetData instead.
        /// </summary>
        private int Process(IntPtr buffer, int length, IntPtr user)
        {
            return length;
        }
        #endregion

        #region Public method
        /// <summary>
        /// Releases WASAPI and then BASS; called before every reinitialization so each BASS_Init
        /// starts from a freed state.
        /// </summary>
        public void Free()
        {
            ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Free] Bass free");
            BassWasapi.BASS_WASAPI_Free();
            Bass.BASS_Free();
        }

        /// <summary>
        /// Reads the children of /root. A missing element leaves its field at 0, and text that is
        /// not an integer also gives 0 through TryParse. A missing device_sn gives "". For example,
        /// &lt;root&gt;&lt;vid&gt;1&lt;/vid&gt;&lt;pid&gt;abc&lt;/pid&gt;&lt;/root&gt; gives iVid
        /// 1, iPid 0, strDeviceSN "". XML that fails to load returns null and leaves the stored
        /// request as it was; success replaces the request used by every later tick.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            XmlInfo rtn = new XmlInfo();
            bool bResult = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml);
                XmlNode nodeVid = doc.SelectSingleNode("/root/vid");
                if (nodeVid != null) bResult = int.TryParse(nodeVid.InnerText, out rtn.iVid);
                XmlNode nodePid = doc.SelectSingleNode("/root/pid");
                if (nodePid != null) bResult = int.TryParse(nodePid.InnerText, out rtn.iPid);
                XmlNode nodeDevSn = doc.SelectSingleNode("/root/device_sn");
                if (nodeDevSn != null) rtn.strDeviceSN = nodeDevSn.InnerText;
                else rtn.strDeviceSN = "";
                XmlNode nodeCmdId = doc.SelectSingleNode("/root/command_id");
                if (nodeCmdId != null) bResult = int.TryParse(nodeCmdId.InnerText, out rtn.iCmdId);
                XmlNode nodeCycleTime = doc.SelectSingleNode("/root/cycle_time");
                if (nodeCycleTime != null) bResult = int.TryParse(nodeCycleTime.InnerText, out rtn.iCycleTime);
                XmlNode nodeSwitch = doc.SelectSingleNode("/root/switch");
                if (nodeSwitch != null) bResult = int.TryParse(nodeSwitch.InnerText, out rtn.iSwitch);
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][ParseXml] Exception: " + e.Message);
                return null;
            }

            m_xmlInfo = rtn;

            return rtn;
        }

        /// <summary>
        /// Builds a declaration and a root holding vid, pid, an optional sn, command_id and
        /// spectrum, and returns it unindented through OuterXml, or "" if anything throws. The
        /// serial is read from device_sn but written as sn.
        /// </summary>
        public string GenerateXml(XmlInfo xmlInfo)
        {
            string strXml = "";
            
            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "no");

                //root
                XmlElement root = doc.DocumentElement;
                // DocumentElement is null on the empty document, so the declaration goes in as the
                // first node and root follows it.
                doc.InsertBefore(xmldecl, root);

                XmlElement node_root = doc.CreateElement(string.Empty, "root", string.Empty);
                doc.AppendChild(node_root);

                XmlElement node_vid = doc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText text_mode_vid = doc.CreateTextNode(xmlInfo.iVid.ToString());
                node_vid.AppendChild(text_mode_vid);
                node_root.AppendChild(node_vid);
                XmlElement node_pid = doc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText text_mode_pid = doc.CreateTextNode(xmlInfo.iPid.ToString());
                node_pid.AppendChild(text_mode_pid);
                node_root.AppendChild(node_pid);

                // The serial is left out when empty or twelve zeros; a null serial throws here and
                // makes the method return "".
                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement node_device_sn = doc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText text_mode_device_sn = doc.CreateTextNode(xmlInfo.strDeviceSN);
                    node_device_sn.AppendChild(text_mode_device_sn);
                    node_root.AppendChild(node_device_sn);
                }

                XmlElement node_cmd_id = doc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText text_mode_cmd_id = doc.CreateTextNode(xmlInfo.iCmdId.ToString());
                node_cmd_id.AppendChild(text_mode_cmd_id);
                node_root.AppendChild(node_cmd_id);

                XmlElement node_spectrum = doc.CreateElement(string.Empty, "spectrum", string.Empty);
                // Band values above 127 become two bytes once the tick encodes the string as
                // UTF-8; level 200 is character U+00C8 and is sent as C3 88.
                XmlText text_mode_spectrum = doc.CreateTextNode(xmlInfo.strSpectrum);
                node_spectrum.AppendChild(text_mode_spectrum);
                node_root.AppendChild(node_spectrum);
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][GenerateXml] Exception: " + e.Message);
                return "";
            }

            strXml = doc.OuterXml;

            return strXml;
        }

        /// <summary>
        /// Same header fields as GenerateXml but with command_id fixed at 511 and no spectrum
        /// element; failures return "".
        /// </summary>
        public string GenerateCloseResponseXml(XmlInfo xmlInfo)
        {
            string strXml = "";

            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "no");

                //root
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(xmldecl, root);

                XmlElement node_root = doc.CreateElement(string.Empty, "root", string.Empty);
                doc.AppendChild(node_root);

                XmlElement node_vid = doc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText text_mode_vid = doc.CreateTextNode(xmlInfo.iVid.ToString());
                node_vid.AppendChild(text_mode_vid);
                node_root.AppendChild(node_vid);
                XmlElement node_pid = doc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText text_mode_pid = doc.CreateTextNode(xmlInfo.iPid.ToString());
                node_pid.AppendChild(text_mode_pid);
                node_root.AppendChild(node_pid);

                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement node_device_sn = doc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText text_mode_device_sn = doc.CreateTextNode(xmlInfo.strDeviceSN);
                    node_device_sn.AppendChild(text_mode_device_sn);
                    node_root.AppendChild(node_device_sn);
                }

                XmlElement node_cmd_id = doc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText text_mode_cmd_id = doc.CreateTextNode(511.ToString());
                node_cmd_id.AppendChild(text_mode_cmd_id);
                node_root.AppendChild(node_cmd_id);
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][GenerateXml] Exception: " + e.Message);
                return "";
            }

            strXml = doc.OuterXml;

            return strXml;
        }

        /// <summary>
        /// Stores the socket and switch, then always stops and frees capture. With the switch on,
        /// it reinitializes on the stored device index and starts capture. If a polling thread
        /// exists, it asks the thread to stop and blocks the caller for 2060 ms. With the switch
        /// on, it then starts the timer and a new polling thread. With it off, it stops the timer
        /// and sends the close response. Calling it on again while already on restarts capture and
        /// replaces the polling thread.
        /// </summary>
        public void Set(Socket socket, bool bSwitch)
        {
            try
            {
                m_socket = socket;
                m_bSwitch = bSwitch;

                // Stop Wasapi device
                BassWasapi.BASS_WASAPI_Stop(true);
                Free();

                if (bSwitch)
                {
                    // setup bass dll, internal update thread (only needed for the recording)
                    bool bResult = Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
                    if (!bResult) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] BASS_Init = FALSE");

                    ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] Audio Device: " + m_strDefaultAudioName);
                    ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] Audio Device Index: " + m_iDefaultAudioIndex.ToString());

                    // setup the bassflags for the rendering device and it's speed
                    // Added flag BASS_WASAPI_BUFFER to see if it reduces output latency
                    // While it does reduce some flicker entirely, it does not stop it.
                    BASSWASAPIInit flags = BASSWASAPIInit.BASS_WASAPI_BUFFER;
                    // call the init
                    bResult = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, flags, 1f, 0.05f, m_wasapiProc, IntPtr.Zero);
                    if (!bResult) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] BASS_WASAPI_Init = FALSE");
                    else
                    {
                        ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] BASS_WASAPI_Start");
                        BassWasapi.BASS_WASAPI_Start();
                    }
                }

                // 2060 ms is enough for a thread sleeping 110 ms to see the cleared flag and set
                // m_ScanThread to null; if it has not, the check below starts no new thread.
                if (m_ScanThread != null)
                {
                    m_bScanThreadFlag = false;
                    Thread.Sleep(m_iInterval + 2000);
                }

                if (bSwitch)
                {
                    // The timer starts even when an init above failed; ticks then run against
                    // whatever state BASS is in.
                    tAudioSpectrum.Start();

                    if (m_ScanThread == null)
                    {
                        m_bScanThreadFlag = true;
                        m_ScanThread = new Thread(new ThreadStart(ScanAudioThread));
                        m_ScanThread.Start();
                    }
                }
                else
                {
                    tAudioSpectrum.Stop();

                    //發送關閉 Response
                    string strResponseXML = GenerateCloseResponseXml(m_xmlInfo);
                    ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set][Close_Response] " + strResponseXML);
                    byte[] bytes = Encoding.UTF8.GetBytes(strResponseXML);
                    if (m_socket == null) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set][Close_Response] Socket = NULL");
                    if (m_socket != null && !m_socket.Connected) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set][Close_Response] Connected = FALSE");
                    // Connected reflects the socket's last operation, so a send can still throw;
                    // that lands in the catch below.
                    if (m_socket != null && m_socket.Connected) m_socket.Send(bytes, bytes.Length, SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][Set] Exception: " + e.Message);
            }
        }
        #endregion

        #region Private event
        /// <summary>
        /// Takes the current FFT and reduces it to m_iSpectrumLines byte levels on a logarithmic
        /// bin scale. It puts them in the stored request's spectrum, sends the XML over the socket,
        /// then records the capture level.
        /// </summary>
        private void AudioSpectrum_Tick(object sender, EventArgs e)
        {
            // A tick that comes while the last one still runs is skipped, so they never share
            // the list, the FFT buffer and the request.
            if (!Monitor.TryEnter(m_spectrumDataList)) return;
            try
            {
                // Cleared on entry as well as after sending, so a tick that threw earlier leaves
                // no stale bytes.
                m_spectrumDataList.Clear();

                if (m_xmlInfo == null)
                {
                    ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][AudioSpectrum_Tick] XML Info = NULL");
                    return;
                }

                // Fills m_fFFT with 1024 magnitudes; bin k covers frequency k times the sample
                // rate divided by 2048.
                int ret = BassWasapi.BASS_WASAPI_GetData(m_fFFT, (int)BASSData.BASS_DATA_FFT2048);

                if (ret < -1)
                {
                    ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][AudioSpectrum_Tick] BASS_WASAPI_GetData = false");
                    BassWasapi.BASS_WASAPI_Stop(false);

                    return;
                }

                int b0 = 0;
                for (int x = 0; x < m_iSpectrumLines; x++)
                {
                    float peak = 0;
                    // The upper edge grows as 2^(x*10/31), from bin 1 to 1023. For x=0 it is 1, so
                    // band 0 reads m_fFFT[1]. For x=1 it is 2^0.32 = 1.25, truncated to 1, then
                    // raised to 2 by the next rule, so band 1 reads m_fFFT[2]. For x=31 it is
                    // 1024, capped at 1023, so the last band ends at m_fFFT[1023].
                    int b1 = (int)Math.Pow(2, x * 10.0 / (m_iSpectrumLines - 1));
                    if (b1 > 1023) b1 = 1023;
                    // Forces every band to take at least one bin, so the low bands, whose edges
                    // would repeat, each get their own bin.
                    if (b1 <= b0) b1 = b0 + 1;
                    for (; b0 < b1; b0++)
                    {
                        // The 1 + b0 offset skips bin 0 and keeps the highest index at 1023,
                        // inside the array.
                        if (peak < m_fFFT[1 + b0])
                        {
                            peak = m_fFFT[1 + b0];
                        }
                    }
                    // Scales the square root of the peak by 765 and subtracts 4, then clamps to
                    // 0..255. A peak of 0.01 gives 0.1*765-4 = 72.5, stored as 72; any peak of
                    // about 0.1146 or more reaches 255.
                    int y = (int)(Math.Sqrt(peak) * 3 * 255 - 4);
                    if (y > 255) y = 255;
                    if (y < 0) y = 0;

                    m_spectrumDataList.Add((byte)y);
                }

                // The list is empty only if m_iSpectrumLines is zero or less.
                if (m_spectrumDataList.Count == 0)
                {
                    return;
                }

                byte[] tempDataBuffer = m_spectrumDataList.ToArray();

                // ISO-8859-1 maps each byte 0..255 to the character with the same code, so the
                // string has exactly one character per band.
                m_xmlInfo.strSpectrum = Encoding.GetEncoding("ISO-8859-1").GetString(tempDataBuffer);
                string strXml = GenerateXml(m_xmlInfo);

                byte[] bytes = Encoding.UTF8.GetBytes(strXml);
                if (m_socket == null) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][AudioSpectrum_Tick] Socket = NULL");
                if (m_socket != null && !m_socket.Connected) ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][AudioSpectrum_Tick] Connected = FALSE");
                if (m_socket != null && m_socket.Connected) m_socket.Send(bytes, bytes.Length, SocketFlags.None);

                m_spectrumDataList.Clear();

                // Compares the new level with the last one exactly, so the counter grows only
                // while a nonzero level repeats from one tick to the next.
                int newlevel = BassWasapi.BASS_WASAPI_GetLevel();

                if (newlevel == m_iLastlevel && newlevel != 0)
                    m_iHanctr++;

                m_iLastlevel = newlevel;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_RGB][AudioSpectrum_Tick] Exception: " + ex.Message);
            }
            finally { Monitor.Exit(m_spectrumDataList); }
        }

        #endregion

    }
}
