/*
 * Captures what the default output device is playing through a WASAPI loopback with BASS, reduces
 * each FFT to 32 byte-sized bands every 80 ms, and sends them as an XML message over a socket.
 * ParseXml keeps the request's ids, serial and command in m_xmlInfo, which each tick and the close
 * response reuse, so it has to run before ticks can send anything. Set turns streaming on or off
 * by re-initialising BASS, starting or stopping the timer, and starting or stopping a thread that
 * watches for a new default device. That thread reinitialises capture on the newly found device
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using Un4seen.Bass;
using Un4seen.BassWasapi;
using System.Net.Sockets;

namespace BelraRix
{
    class AudioSpectrum_M704
    {
        //instance
        private static AudioSpectrum_M704 m_instance = null;
        /// <summary>
        /// Creates the shared instance on first call. The constructor also assigns m_instance, so
        /// constructing the class directly replaces the instance this returns.
        /// </summary>
        public static AudioSpectrum_M704 getInstance()
        {
            if (m_instance == null)
                m_instance = new AudioSpectrum_M704();
            return m_instance;
        }

        /// <summary>
        /// Request and reply fields. ParseXml fills the ids, serial, command, cycle time and
        /// switch, and each tick fills strSpectrum; iCycleTime and iSwitch are parsed but never
        /// written back out by either generator.
        /// </summary>
        public class XmlInfo
        {
            public string strSpectrum = string.Empty;
            public int iVid;
            public int iPid;
            public string strDeviceSN = string.Empty;
            public int iCmdId;
            public int iCycleTime;
            public int iSwitch;
        }

        /// <summary>
        /// Fires AudioSpectrum_Tick every m_iInterval ms on a pool thread, and runs only between an
        /// "on" and an "off" call to Set.
        /// </summary>
        System.Timers.Timer tAudioSpectrum = null;
        Thread m_ScanThread = null;
        /// <summary>
        /// Keeps ScanAudioThread looping; Set clears it to ask the thread to end.
        /// </summary>
        bool m_bScanThreadFlag = false;

        /// <summary>
        /// Last request parsed successfully; both XML generators take their ids and serial from it.
        /// </summary>
        XmlInfo m_xmlInfo = null;
        Socket m_socket = null;

        /// <summary>
        /// Name of the enabled loopback WASAPI device whose id matched the default BASS device's
        /// driver string; it stays empty when nothing matched.
        /// </summary>
        string m_strDefaultAudioName = "";
        /// <summary>
        /// Index into the WASAPI device list, passed to BASS_WASAPI_Init.
        /// </summary>
        int m_iDefaultAudioIndex = 0;
        bool m_bSwitch = false;

        List<byte> m_spectrumDataList = new List<byte>();
        /// <summary>
        /// BASS_DATA_FFT2048 fills 1024 magnitude bins, so this array holds exactly one FFT.
        /// </summary>
        float[] m_fFFT = new float[1024];
        /// <summary>
        /// The level seen on the previous tick; together with m_iHanctr it counts ticks where the
        /// same nonzero level repeats, and nothing in this class reads the counter.
        /// </summary>
        int m_iLastlevel = 0;
        int m_iHanctr = 0;

        /// <summary>
        /// Number of bands per message; the band formula divides by m_iSpectrumLines - 1, so it
        /// must stay above 1.
        /// </summary>
        int m_iSpectrumLines = 32;
        /// <summary>
        /// Also sets the scan thread's sleep (130 ms) and the wait Set makes for that thread to
        /// stop (2080 ms).
        /// </summary>
        int m_iInterval = 80;


        /// <summary>
        /// Held in a field so the delegate stays referenced while native BASS code can still call
        /// it.
        /// </summary>
        private WASAPIPROC m_wasapiProc = null;

        public AudioSpectrum_M704()
        {
            m_instance = this;

            Init();
        }

        /// <summary>
        /// Builds the timer stopped and finds the loopback device that mirrors the default output,
        /// without opening any capture; Set does that later.
        /// </summary>
        private void Init()
        {
            try
            {
                bool bRet = false;
                string strDefaultAudioName = "";

                tAudioSpectrum = new System.Timers.Timer();
                tAudioSpectrum.Elapsed += new ElapsedEventHandler(AudioSpectrum_Tick);
                tAudioSpectrum.Interval = m_iInterval;
                tAudioSpectrum.Stop();

                m_wasapiProc = new WASAPIPROC(Process);

                // The default BASS device's driver string is compared with WASAPI device ids to
                // find the loopback endpoint for the same output.
                BASS_DEVICEINFO[] devices = Bass.BASS_GetDeviceInfos();
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i].IsDefault == true)
                    {
                        strDefaultAudioName = devices[i].driver;
                        break;
                    }
                }

                BASS_WASAPI_DEVICEINFO[] wasapiDevice = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                int iDeviceCount = BassWasapi.BASS_WASAPI_GetDeviceCount();
                for (int i = 0; i < iDeviceCount; i++)
                {
                    BASS_WASAPI_DEVICEINFO device = wasapiDevice[i];
                    if (device.IsEnabled && device.IsLoopback)
                    {
                        if (strDefaultAudioName.Equals(device.id))
                        {
                            m_strDefaultAudioName = device.name;
                            m_iDefaultAudioIndex = i;

                            ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Init] Audio Device: " + m_strDefaultAudioName);
                            ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Init] Audio Device Index: " + m_iDefaultAudioIndex.ToString());
                            break;
                        }
                    }
                }

                // Turns off BASS's playback update threads; this class only reads captured data.
                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_UPDATETHREADS, false);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Init] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Each pass repeats Init's device lookup. When the matched name differs from the stored
        /// one, including becoming empty when no loopback device matches, it tears down and
        /// restarts capture on the new index.
        /// </summary>
        private void ScanAudioThread()
        {
            try
            {
                while (m_bScanThreadFlag)
                {
                    string strDefaultAudioName = "";
                    string strTmp = "";
                    int iTmp = 0;

                    BASS_DEVICEINFO[] devices = Bass.BASS_GetDeviceInfos();
                    for (int i = 0; i < devices.Length; i++)
                    {
                        if (devices[i].IsDefault == true)
                        {
                            strDefaultAudioName = devices[i].driver;
                            break;
                        }
                    }

                    BASS_WASAPI_DEVICEINFO[] wasapiDevice = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                    int iDeviceCount = BassWasapi.BASS_WASAPI_GetDeviceCount();
                    for (int i = 0; i < iDeviceCount; i++)
                    {
                        BASS_WASAPI_DEVICEINFO device = wasapiDevice[i];
                        if (device.IsEnabled && device.IsLoopback)
                        {
                            if (strDefaultAudioName.Equals(device.id))
                            {
                                strTmp = device.name;
                                iTmp = i;
                                break;
                            }
                        }
                    }

                    // Comparing names rather than indexes means a device moving to another index
                    // with the same name does not cause a restart.
                    if (!strTmp.Equals(m_strDefaultAudioName))
                    {
                        m_strDefaultAudioName = strTmp;
                        m_iDefaultAudioIndex = iTmp;

                        // Capture must be freed before BASS_Init and BASS_WASAPI_Init, because
                        // both fail while the library is still initialised.
                        BassWasapi.BASS_WASAPI_Stop(true);
                        Free();

                        bool bRet = Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
                        if (!bRet) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Init] BASS_Init = FALSE");
                        // A frequency and channel count of 0 take the device's own format.
                        // BASS_WASAPI_BUFFER keeps the captured data so GetData can read it in the
                        // tick, using a 1 second buffer and a 0.05 second period.
                        bRet = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, BASSWASAPIInit.BASS_WASAPI_BUFFER, 1, 0.05f, m_wasapiProc, IntPtr.Zero);
                        if (bRet)
                        {
                            BassWasapi.BASS_WASAPI_Start();
                        }
                        else ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Init] BASS_WASAPI_Init = FALSE");

                        ACLog.getInstance().WriteLog("[AudioSpectrum_M704][ScanAudioThread] Audio Device: " + strTmp);
                        ACLog.getInstance().WriteLog("[AudioSpectrum_M704][ScanAudioThread] Audio Device Index: " + iTmp.ToString());
                    }

                    // Ends right after a pass that saw the flag cleared, instead of sleeping
                    // first.
                    if (!m_bScanThreadFlag)
                    {
                        break;
                    }
                    Thread.Sleep(m_iInterval + 50);
                }

                // A null m_ScanThread is what lets Set start a fresh scan thread later. It is
                // reset too when the loop ends through an exception.
                m_ScanThread = null;
            }
            catch (Exception ex)
            {
                m_ScanThread = null;
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][ScanAudioThread] Exception: " + ex.Message);
            }
        }

        //WASAPI Handling
        private int Process(IntPtr buffer, int length, IntPtr user)
        {
            return length;
        }

        /// <summary>
        /// WASAPI is freed before BASS itself. Set and the scan thread call this before every
        /// re-init.
        /// </summary>
        public void Free()
        {
            ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Free] Bass free");
            BassWasapi.BASS_WASAPI_Free();
            Bass.BASS_Free();
        }

        /// <summary>
        /// Every tag is optional. A missing or unparsable number leaves 0, since TryParse writes 0
        /// on failure, and a missing device_sn gives "". For example,
        /// &lt;root&gt;&lt;vid&gt;1234&lt;/vid&gt;&lt;command_id&gt;7&lt;/command_id&gt;&lt;/root&gt;
        /// gives iVid 1234, iPid 0, strDeviceSN "" and iCmdId 7.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            XmlInfo xmlInfo = new XmlInfo();
            bool result = false;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXml);
                XmlNode xmlVidNode = xmlDoc.SelectSingleNode(@"/root/vid");
                if (xmlVidNode != null) result = Int32.TryParse(xmlVidNode.InnerText, out xmlInfo.iVid);
                XmlNode xmlPidNode = xmlDoc.SelectSingleNode(@"/root/pid");
                if (xmlPidNode != null) result = Int32.TryParse(xmlPidNode.InnerText, out xmlInfo.iPid);
                XmlNode xmlSnNode = xmlDoc.SelectSingleNode(@"/root/device_sn");
                if (xmlSnNode != null) xmlInfo.strDeviceSN = xmlSnNode.InnerText;
                else xmlInfo.strDeviceSN = "";
                XmlNode xmlCmdNode = xmlDoc.SelectSingleNode(@"/root/command_id");
                if (xmlCmdNode != null) result = Int32.TryParse(xmlCmdNode.InnerText, out xmlInfo.iCmdId);
                XmlNode xmlTimeNode = xmlDoc.SelectSingleNode(@"/root/cycle_time");
                if (xmlTimeNode != null) result = Int32.TryParse(xmlTimeNode.InnerText, out xmlInfo.iCycleTime);
                XmlNode xmlSwitchNode = xmlDoc.SelectSingleNode(@"/root/switch");
                if (xmlSwitchNode != null) result = Int32.TryParse(xmlSwitchNode.InnerText, out xmlInfo.iSwitch);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][ParseXml] Exception: " + ex.Message);
                // Malformed XML returns null and leaves the previous m_xmlInfo in place.
                return null;
            }

            m_xmlInfo = xmlInfo;
            return xmlInfo;
        }

        /// <summary>
        /// Builds root with vid, pid, an optional sn, command_id and spectrum. The serial is read
        /// from the device_sn tag but written out as sn, and any load or build failure returns "".
        /// </summary>
        public string GenerateXml(XmlInfo xmlInfo)
        {
            string strXml = "";
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                // The document is still empty, so root is null here and InsertBefore just adds the
                // declaration as the first node.
                XmlElement root = xmlDoc.DocumentElement;
                xmlDoc.InsertBefore(xmldecl, root);

                XmlElement xElmtRoot = xmlDoc.CreateElement(string.Empty, "root", string.Empty);
                xmlDoc.AppendChild(xElmtRoot);

                XmlElement xElmtVid = xmlDoc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText xTextVid = xmlDoc.CreateTextNode(xmlInfo.iVid.ToString());
                xElmtVid.AppendChild(xTextVid);
                xElmtRoot.AppendChild(xElmtVid);

                XmlElement xElmtPid = xmlDoc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText xTextPid = xmlDoc.CreateTextNode(xmlInfo.iPid.ToString());
                xElmtPid.AppendChild(xTextPid);
                xElmtRoot.AppendChild(xElmtPid);

                // The serial is left out when it is empty or twelve zeros.
                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement xElmtSn = xmlDoc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText xTextSn = xmlDoc.CreateTextNode(xmlInfo.strDeviceSN);
                    xElmtSn.AppendChild(xTextSn);
                    xElmtRoot.AppendChild(xElmtSn);
                }

                XmlElement xElmtCmdId = xmlDoc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText xTextCmdId = xmlDoc.CreateTextNode(xmlInfo.iCmdId.ToString());
                xElmtCmdId.AppendChild(xTextCmdId);
                xElmtRoot.AppendChild(xElmtCmdId);

                XmlElement xElmtData = xmlDoc.CreateElement(string.Empty, "spectrum", string.Empty);
                XmlText xTextData = xmlDoc.CreateTextNode(xmlInfo.strSpectrum);
                xElmtData.AppendChild(xTextData);
                xElmtRoot.AppendChild(xElmtData);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][GenerateXml] Exception: " + ex.Message);
                return "";
            }
            strXml = xmlDoc.OuterXml;
            return strXml;
        }


        /// <summary>
        /// Same layout as GenerateXml without the spectrum element, and command_id is always 1023
        /// whatever the request carried. A null xmlInfo raises inside the try, so the result is "".
        /// </summary>
        public string GenerateCloseResponseXml(XmlInfo xmlInfo)
        {
            string strXml = "";

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                XmlElement root = xmlDoc.DocumentElement;
                xmlDoc.InsertBefore(xmldecl, root);

                XmlElement xElmtRoot = xmlDoc.CreateElement(string.Empty, "root", string.Empty);
                xmlDoc.AppendChild(xElmtRoot);

                XmlElement xElmtVid = xmlDoc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText xTextVid = xmlDoc.CreateTextNode(xmlInfo.iVid.ToString());
                xElmtVid.AppendChild(xTextVid);
                xElmtRoot.AppendChild(xElmtVid);

                XmlElement xElmtPid = xmlDoc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText xTextPid = xmlDoc.CreateTextNode(xmlInfo.iPid.ToString());
                xElmtPid.AppendChild(xTextPid);
                xElmtRoot.AppendChild(xElmtPid);

                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement xElmtSn = xmlDoc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText xTextSn = xmlDoc.CreateTextNode(xmlInfo.strDeviceSN);
                    xElmtSn.AppendChild(xTextSn);
                    xElmtRoot.AppendChild(xElmtSn);
                }

                XmlElement xElmtCmdId = xmlDoc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText xTextCmdId = xmlDoc.CreateTextNode((1023).ToString());
                xElmtCmdId.AppendChild(xTextCmdId);
                xElmtRoot.AppendChild(xElmtCmdId);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][GenerateXml] Exception: " + ex.Message);
                return "";
            }
            strXml = xmlDoc.OuterXml;
            return strXml;
        }


        /// <summary>
        /// Both on and off first stop and free any capture, so each call starts with BASS
        /// uninitialised.
        /// </summary>
        public void Set(Socket socket, bool bSwitch)
        {
            try
            {
                bool bRet = false;

                m_socket = socket;
                m_bSwitch = bSwitch;

                BassWasapi.BASS_WASAPI_Stop(true);
                Free();

                if (bSwitch)
                {
                    bRet = Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
                    if (!bRet) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] BASS_Init = FALSE");
                    ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] Audio Device: " + m_strDefaultAudioName);
                    ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] Audio Device Index: " + m_iDefaultAudioIndex.ToString());

                    bRet = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, BASSWASAPIInit.BASS_WASAPI_BUFFER, 1, 0.05f, m_wasapiProc, IntPtr.Zero);
                    if (!bRet) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] BASS_WASAPI_Init = FALSE");
                    else
                    {
                        ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] BASS_WASAPI_Start");
                        BassWasapi.BASS_WASAPI_Start();
                    }
                }

                // Waits long enough for the scan thread, which sleeps 130 ms per pass, to see the
                // cleared flag and exit; the caller blocks the whole 2080 ms.
                if (m_ScanThread != null)
                {
                    m_bScanThreadFlag = false;
                    Thread.Sleep(m_iInterval + 2000);
                }

                if (bSwitch)
                {
                    tAudioSpectrum.Start();
                    // A new scan thread starts only after the old one has set m_ScanThread back to
                    // null when it exits.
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

                    // The close reply reuses the ids and serial of the last parsed request.
                    string strSendMessage = GenerateCloseResponseXml(m_xmlInfo);
                    ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set][Close_Response] " + strSendMessage);

                    byte[] sendbytes = Encoding.UTF8.GetBytes(strSendMessage);

                    if (m_socket == null) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set][Close_Response] Socket = NULL");
                    if (m_socket != null && !m_socket.Connected) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set][Close_Response] Connected = FALSE");
                    if (m_socket != null && m_socket.Connected) m_socket.Send(sendbytes, sendbytes.Length, SocketFlags.None);
                }
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][Set] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Each tick reads one FFT, folds the 1023 bins above bin 0 into 32 bands on a logarithmic
        /// scale, scales each band to 0..255 and sends the bands as the spectrum text of one XML
        /// message.
        /// </summary>
        private void AudioSpectrum_Tick(object sender, EventArgs e)
        {
            // A tick that comes while the last one still runs is skipped, so they never share
            // the list and the spectrum field.
            if (!Monitor.TryEnter(m_spectrumDataList)) return;
            try
            {
                m_spectrumDataList.Clear();

                if (m_xmlInfo == null)
                {
                    ACLog.getInstance().WriteLog("[AudioSpectrum_M704][AudioSpectrum_Tick] XML Info = NULL");
                    return;
                }

                // A return below -1 logs, stops the device and skips this tick.
                int iRet = BassWasapi.BASS_WASAPI_GetData(m_fFFT, (int)BASSData.BASS_DATA_FFT2048);
                if (iRet < -1)
                {
                    ACLog.getInstance().WriteLog("[AudioSpectrum_M704][AudioSpectrum_Tick] BASS_WASAPI_GetData = false");
                    BassWasapi.BASS_WASAPI_Stop(false);
                    return;
                }

                int iY, i;
                int iPos = 0;
                for (i = 0; i < m_iSpectrumLines; i++)
                {
                    float peak = 0;
                    // Band ends grow as 2 to the power i*10/31, from 1 at i = 0 to 1024 at i = 31,
                    // which is clamped to 1023. For i = 20, 2^6.45 gives 87.
                    int bandEnd = (int)Math.Pow(2.0, i * 10.0 / (m_iSpectrumLines - 1));
                    if (bandEnd > 1023) bandEnd = 1023;
                    // Low bands would otherwise be empty: at i = 1 the formula gives 1, but iPos
                    // is already 1, so the band becomes bin 2 alone. Every band therefore covers
                    // at least one bin.
                    if (bandEnd <= iPos) bandEnd = iPos + 1;
                    for (; iPos < bandEnd; iPos++)
                    {
                        // The index is offset by 1 to skip the DC bin 0; the highest index read is
                        // 1 + 1022 = 1023, the last element.
                        if (peak < m_fFFT[1 + iPos])
                            peak = m_fFFT[1 + iPos];
                    }
                    // The square root lifts quiet bins before scaling by 765 and subtracting 4. A
                    // peak of 0.01 gives 0.1 * 765 - 4 = 72.5, stored as 72; any peak above about
                    // 0.115 saturates at 255.
                    iY = (int)(Math.Sqrt(peak) * 3 * 255 - 4);
                    if (iY > 255)
                        iY = 255;
                    if (iY < 0)
                        iY = 0;

                    m_spectrumDataList.Add((byte)iY);
                }

                if (m_spectrumDataList.Count == 0) return;

                byte[] results = m_spectrumDataList.ToArray();
                // Each band byte, 0..255, becomes the character of that code in the spectrum
                // text.
                m_xmlInfo.strSpectrum = Encoding.GetEncoding("ISO-8859-1").GetString(results);
                string strSendMessage = GenerateXml(m_xmlInfo);

                // Characters 128..255 take two bytes in UTF-8, so band value 200 (U+00C8) is sent
                // as two bytes and the message length varies with the data.
                byte[] sendbytes = Encoding.UTF8.GetBytes(strSendMessage);

                if (m_socket == null) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][AudioSpectrum_Tick] Socket = NULL");
                if (m_socket != null && !m_socket.Connected) ACLog.getInstance().WriteLog("[AudioSpectrum_M704][AudioSpectrum_Tick] Connected = FALSE");
                if (m_socket != null && m_socket.Connected) m_socket.Send(sendbytes, sendbytes.Length, SocketFlags.None);

                // The list is left empty between ticks.
                m_spectrumDataList.Clear();

                int level = BassWasapi.BASS_WASAPI_GetLevel();
                if (level == m_iLastlevel && level != 0) m_iHanctr++;
                m_iLastlevel = level;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[AudioSpectrum_M704][AudioSpectrum_Tick] Exception: " + ex.Message);
            }
            finally { Monitor.Exit(m_spectrumDataList); }
        }
    }
}
