/*
 * Captures what the default output plays through a WASAPI loopback device with BASS and streams a
 * 32-band spectrum to a socket as XML. ParseXml must run first: it keeps the request's ids in
 * m_xmlInfo, which the timer tick and the close reply read. Set then takes the socket and an
 * on/off switch; on restarts capture, starts the 80 ms timer and a scan thread that restarts
 * capture when the default device changes, off stops the timer and sends a close reply. Each tick
 * reads an FFT, folds it into one byte per band and sends GenerateXml's output on the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Un4seen.Bass;
using Un4seen.BassWasapi;

namespace BelraRix
{
    class AudioSpectrum
    {
        private static AudioSpectrum m_instance;
        /// <summary>
        /// Lazily creates the shared instance; construction runs Init, which builds the timer and
        /// finds the default loopback device.
        /// </summary>
        public static AudioSpectrum getInstance()
        {
            if (m_instance == null)
                m_instance = new AudioSpectrum();
            return m_instance;
        }

        /// <summary>
        /// Fires AudioSpectrum_Tick on a thread-pool thread every m_iInterval milliseconds while
        /// switched on.
        /// </summary>
        System.Timers.Timer tAudioSpectrum = null;

        /// <summary>
        /// Polls for default-device changes while m_bScanThreadFlag is true; the thread sets this
        /// back to null when its loop ends, and Set uses that to decide whether to start another.
        /// </summary>
        Thread m_ScanThread = null;
        /// <summary>
        /// Loop condition of ScanAudioThread; Set clears it and then waits long enough for the
        /// thread to notice.
        /// </summary>
        bool m_bScanThreadFlag = false;

        // Info
        public class XmlInfo
        {
            public int iVid;
            public int iPid;
            /// <summary>
            /// Left empty when the request has no device_sn; the generators then omit the sn
            /// element.
            /// </summary>
            public string strDeviceSN = string.Empty;

            public int iCmdId;

            public int iCycleTime;

            public int iSwitch;

            public string strSpectrum = string.Empty;

            public XmlInfo()
            {
            }
        }

        /// <summary>
        /// Last successfully parsed request; until it is set the tick only logs, and it is kept
        /// when a later ParseXml fails.
        /// </summary>
        XmlInfo m_xmlInfo = null;

        /// <summary>
        /// Band count; each band becomes one byte of strSpectrum, so each spectrum string holds 32
        /// characters.
        /// </summary>
        int m_iSpectrumLines = 32;

        // Socket
        Socket m_socket = null;

        /// <summary>
        /// Name of the loopback device capture was last set up on; ScanAudioThread compares the
        /// current default against it to detect a change.
        /// </summary>
        string m_strDefaultAudioName = "";
        /// <summary>
        /// Index into BassWasapi's device list, passed to BASS_WASAPI_Init.
        /// </summary>
        int m_iDefaultAudioIndex = 0;
        bool m_bSwitch = false;
        /// <summary>
        /// Band bytes for the current tick; also the lock object that keeps ticks from overlapping.
        /// </summary>
        List<byte> m_spectrumDataList = new List<byte>();
        /// <summary>
        /// Holds the 1024 magnitudes BASS returns for a 2048-sample FFT.
        /// </summary>
        float[] m_fFFT = new float[1024];
        /// <summary>
        /// Kept in a field so the delegate handed to native code is not garbage-collected while
        /// WASAPI still calls it.
        /// </summary>
        WASAPIPROC m_wasapiProc = null;
        int m_iLastlevel = 0;
        int m_iHanctr = 0;
        /// <summary>
        /// Timer period in ms; the scan thread sleeps this plus 50 and Set waits this plus 2000 for
        /// the thread to stop.
        /// </summary>
        int m_iInterval = 80;
        public AudioSpectrum()
        {
            // Also makes a direct new AudioSpectrum() the shared instance.
            m_instance = this;

            Init();
        }
        /// <summary>
        /// Runs once from the constructor: prepares the stopped timer and the WASAPI callback and
        /// records the default loopback device, but starts no capture; Set does that.
        /// </summary>
        private void Init()
        {
            try
            {
                bool bFlag = false;
                string strDefaultDeviceId = "";

                // Create a Timer with a Interval
                tAudioSpectrum = new System.Timers.Timer();
                // Hook up the Elapsed event for the timer.
                tAudioSpectrum.Elapsed += new System.Timers.ElapsedEventHandler(AudioSpectrum_Tick);
                // The timer stays stopped until Set switches capture on; once started,
                // System.Timers.Timer keeps firing every interval until Stop.
                tAudioSpectrum.Interval = m_iInterval;
                tAudioSpectrum.Stop();

                m_wasapiProc = new WASAPIPROC(Process);

                // Finds the driver id of the device BASS marks as default, then the enabled
                // loopback WASAPI device with the same id; that device's index is what capture
                // uses.
                BASS_DEVICEINFO[] bassDeviceInfos = Bass.BASS_GetDeviceInfos();
                for (int i = 0; i < bassDeviceInfos.Length; i++)
                {
                    BASS_DEVICEINFO deviceInfo = bassDeviceInfos[i];
                    if (deviceInfo.IsDefault)
                    {
                        strDefaultDeviceId = deviceInfo.driver;
                        break;
                    }
                }

                BASS_WASAPI_DEVICEINFO[] wasapiDeviceInfos = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                int iCount = BassWasapi.BASS_WASAPI_GetDeviceCount();
                for (int i = 0; i < iCount; i++)
                {
                    BASS_WASAPI_DEVICEINFO deviceInfoWasapi = wasapiDeviceInfos[i];
                    if (deviceInfoWasapi.IsEnabled && deviceInfoWasapi.IsLoopback)
                    {
                        // If nothing matches, the name stays empty and the index 0.
                        if (strDefaultDeviceId.Equals(deviceInfoWasapi.id))
                        {
                            m_strDefaultAudioName = deviceInfoWasapi.name;
                            m_iDefaultAudioIndex = i;
                            ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device: " + m_strDefaultAudioName);
                            ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device Index: " + m_iDefaultAudioIndex.ToString());
                            break;
                        }
                    }
                }

                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_UPDATETHREADS, false); // no update threads needed
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Each pass repeats Init's default-device lookup and restarts capture only when the
        /// matched device name differs from the stored one.
        /// </summary>
        void ScanAudioThread()
        {
            try
            {
                while (m_bScanThreadFlag)
                {
                    string strDefaultDeviceId = "";
                    string strDefaultAudioName = "";
                    int iDefaultAudioIndex = 0;

                    BASS_DEVICEINFO[] bassDeviceInfos = Bass.BASS_GetDeviceInfos();
                    for (int i = 0; i < bassDeviceInfos.Length; i++)
                    {
                        BASS_DEVICEINFO deviceInfo = bassDeviceInfos[i];
                        if (deviceInfo.IsDefault)
                        {
                            strDefaultDeviceId = deviceInfo.driver;
                            break;
                        }
                    }

                    BASS_WASAPI_DEVICEINFO[] wasapiDeviceInfos = BassWasapi.BASS_WASAPI_GetDeviceInfos();
                    int iCount = BassWasapi.BASS_WASAPI_GetDeviceCount();
                    for (int i = 0; i < iCount; i++)
                    {
                        BASS_WASAPI_DEVICEINFO deviceInfoWasapi = wasapiDeviceInfos[i];
                        if (deviceInfoWasapi.IsEnabled && deviceInfoWasapi.IsLoopback)
                        {
                            if (strDefaultDeviceId.Equals(deviceInfoWasapi.id))
                            {
                                strDefaultAudioName = deviceInfoWasapi.name;
                                iDefaultAudioIndex = i;
                                break;
                            }
                        }
                    }

                    // Example: the default switches from speakers to headphones, the names differ,
                    // so WASAPI is stopped, BASS freed and both set up again on the new index.
                    // When no loopback device matches, the empty name also counts as a change and
                    // capture restarts on index 0.
                    if (!strDefaultAudioName.Equals(m_strDefaultAudioName))
                    {
                        m_strDefaultAudioName = strDefaultAudioName;
                        m_iDefaultAudioIndex = iDefaultAudioIndex;

                        BassWasapi.BASS_WASAPI_Stop(true);
                        Free();

                        // -1 selects BASS's default output device, here at 44100 Hz.
                        bool bFlag = Bass.BASS_Init(-1, 44100, 0, IntPtr.Zero);
                        if (!bFlag)
                        {
                            ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "BASS_Init = FALSE");
                        }

                        bFlag = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, BASSWASAPIInit.BASS_WASAPI_BUFFER, 1f, 0.05f, m_wasapiProc, IntPtr.Zero);
                        if (bFlag)
                        {
                            BassWasapi.BASS_WASAPI_Start();
                        }
                        else
                        {
                            ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "BASS_WASAPI_Init = FALSE");
                        }

                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device: " + strDefaultAudioName);
                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device Index: " + iDefaultAudioIndex.ToString());
                    }

                    // Rechecked so a stop request made during a restart ends the loop before the
                    // sleep.
                    if (!m_bScanThreadFlag)
                    {
                        break;
                    }

                    // Sleeps 130 ms per pass, far shorter than the 2080 ms Set waits after
                    // clearing the flag.
                    System.Threading.Thread.Sleep(m_iInterval + 50);
                }

                // Cleared on exit so Set can start a fresh scan thread, also when an exception
                // ends the loop.
                m_ScanThread = null;
            }
            catch (Exception ex)
            {
                m_ScanThread = null;
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
            }
        }

        // WASAPI callback, required for continuous recording
        int Process(IntPtr buffer, int length, IntPtr user)
        {            
            // Returns length without touching the buffer; the tick reads captured data through
            // BASS_WASAPI_GetData instead.
            return length;
        }

        /// <summary>
        /// Frees WASAPI before BASS; Set and the scan thread call it after stopping capture so the
        /// next BASS_Init starts from a freed state.
        /// </summary>
        public void Free()
        {
            ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Bass free");
            BassWasapi.BASS_WASAPI_Free();
            Bass.BASS_Free();
        }

        /// <summary>
        /// Reads the request's fields by absolute XPath under /root; a missing node leaves its
        /// field at 0, and a value int.TryParse rejects also sets it to 0. Malformed XML is logged
        /// and yields null without replacing m_xmlInfo; a good parse replaces it. Example:
        /// &lt;root&gt;&lt;pid&gt;7&lt;/pid&gt;&lt;command_id&gt;4&lt;/command_id&gt;&lt;/root&gt;
        /// gives iPid 7, iCmdId 4, iVid 0 and an empty strDeviceSN.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            XmlInfo xmlInfo = new XmlInfo();
            bool bRet = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml);

                XmlNode pXmlVid = doc.SelectSingleNode("/root/vid");
                if (pXmlVid != null)
                    bRet = int.TryParse(pXmlVid.InnerText, out xmlInfo.iVid);

                XmlNode pXmlPid = doc.SelectSingleNode("/root/pid");
                if (pXmlPid != null)
                    bRet = int.TryParse(pXmlPid.InnerText, out xmlInfo.iPid);

                XmlNode pXmlSN = doc.SelectSingleNode("/root/device_sn");
                if (pXmlSN != null)
                    xmlInfo.strDeviceSN = pXmlSN.InnerText;
                else
                    xmlInfo.strDeviceSN = "";

                XmlNode pXmlCmdId = doc.SelectSingleNode("/root/command_id");
                if (pXmlCmdId != null)
                    bRet = int.TryParse(pXmlCmdId.InnerText, out xmlInfo.iCmdId);

                XmlNode pXmlCycleTime = doc.SelectSingleNode("/root/cycle_time");
                if (pXmlCycleTime != null)
                    bRet = int.TryParse(pXmlCycleTime.InnerText, out xmlInfo.iCycleTime);

                XmlNode pXmlSwitch = doc.SelectSingleNode("/root/switch");                
                if (pXmlSwitch != null)
                    bRet = int.TryParse(pXmlSwitch.InnerText, out xmlInfo.iSwitch);

            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
                return null;
            }

            m_xmlInfo = xmlInfo;

            return xmlInfo;
        }

        /// <summary>
        /// Builds the spectrum message: a declaration, then root with vid, pid, an optional sn,
        /// command_id and spectrum, serialised by OuterXml. Any exception, including one from a
        /// null xmlInfo, is logged and gives an empty string.
        /// </summary>
        public string GenerateXml(XmlInfo xmlInfo)
        {
            string strRet = "";

            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                XmlElement root = doc.DocumentElement;
                // DocumentElement is still null here, so InsertBefore appends the declaration, and
                // the root element appended next follows it.
                doc.InsertBefore(xmldecl, root);

                XmlElement xmlRootElem = doc.CreateElement(string.Empty, "root", string.Empty);
                doc.AppendChild(xmlRootElem);

                XmlElement xmlVidElem = doc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText xmlVidText = doc.CreateTextNode(xmlInfo.iVid.ToString());
                xmlVidElem.AppendChild(xmlVidText);
                xmlRootElem.AppendChild(xmlVidElem);

                XmlElement xmlPidElem = doc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText xmlPidText = doc.CreateTextNode(xmlInfo.iPid.ToString());
                xmlPidElem.AppendChild(xmlPidText);
                xmlRootElem.AppendChild(xmlPidElem);

                // The serial is written as sn, not device_sn as ParseXml reads it, and is left out
                // when empty or equal to the twelve-zero string.
                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement xmlSNElem = doc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText xmlSNText = doc.CreateTextNode(xmlInfo.strDeviceSN);
                    xmlSNElem.AppendChild(xmlSNText);
                    xmlRootElem.AppendChild(xmlSNElem);
                }

                XmlElement xmlCmdIdElem = doc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText xmlCmdIdText = doc.CreateTextNode(xmlInfo.iCmdId.ToString());
                xmlCmdIdElem.AppendChild(xmlCmdIdText);
                xmlRootElem.AppendChild(xmlCmdIdElem);

                XmlElement xmlSpectrumElem = doc.CreateElement(string.Empty, "spectrum", string.Empty);
                // The text node is escaped on output, so spectrum characters such as < or & are
                // written as entities.
                XmlText xmlSpectrumText = doc.CreateTextNode(xmlInfo.strSpectrum);
                xmlSpectrumElem.AppendChild(xmlSpectrumText);
                xmlRootElem.AppendChild(xmlSpectrumElem);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
                return "";
            }

            strRet = doc.OuterXml;

            return strRet;
        }

        /// <summary>
        /// Builds the reply sent when capture is switched off: the same vid, pid and optional sn as
        /// GenerateXml, command_id fixed at 255 and no spectrum element. With a null xmlInfo, as
        /// when no request was parsed yet, the throw is caught and an empty string is returned.
        /// </summary>
        public string GenerateCloseResponseXml(XmlInfo xmlInfo)
        {
            string strRet = "";

            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(xmldecl, root);

                XmlElement xmlRootElem = doc.CreateElement(string.Empty, "root", string.Empty);
                doc.AppendChild(xmlRootElem);

                XmlElement xmlVidElem = doc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText xmlVidText = doc.CreateTextNode(xmlInfo.iVid.ToString());
                xmlVidElem.AppendChild(xmlVidText);
                xmlRootElem.AppendChild(xmlVidElem);

                XmlElement xmlPidElem = doc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText xmlPidText = doc.CreateTextNode(xmlInfo.iPid.ToString());
                xmlPidElem.AppendChild(xmlPidText);
                xmlRootElem.AppendChild(xmlPidElem);

                if (!xmlInfo.strDeviceSN.Equals("") && !xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement xmlSNElem = doc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText xmlSNText = doc.CreateTextNode(xmlInfo.strDeviceSN);
                    xmlSNElem.AppendChild(xmlSNText);
                    xmlRootElem.AppendChild(xmlSNElem);
                }

                XmlElement xmlCmdIdElem = doc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText xmlCmdIdText = doc.CreateTextNode((255).ToString());
                xmlCmdIdElem.AppendChild(xmlCmdIdText);
                xmlRootElem.AppendChild(xmlCmdIdElem);
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
                return "";
            }

            strRet = doc.OuterXml;

            return strRet;
        }

        /// <summary>
        /// Applies a switch request: capture is stopped and BASS freed first, then switching on
        /// sets it up again on the stored device index. m_socket is shared with the tick, which
        /// sends on whichever socket was last given here.
        /// </summary>
        public void Set(Socket socket, bool bSwitch)
        {
            try
            {
                m_socket = socket;
                m_bSwitch = bSwitch;                

                BassWasapi.BASS_WASAPI_Stop(true);                
                Free();

                if (bSwitch)
                {
                    bool bFlag = Bass.BASS_Init(-1, 44100, 0, IntPtr.Zero);
                    if (!bFlag)
                    {
                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "BASS_Init = FALSE");
                    }

                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device: " + m_strDefaultAudioName);
                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Audio Device Index: " + m_iDefaultAudioIndex.ToString());

                    // freq and chans 0 take the device's current format; BASS_WASAPI_BUFFER keeps
                    // captured data so the tick's BASS_WASAPI_GetData has something to read, with
                    // a 1 s buffer and a 0.05 s update period.
                    bFlag = BassWasapi.BASS_WASAPI_Init(m_iDefaultAudioIndex, 0, 0, BASSWASAPIInit.BASS_WASAPI_BUFFER, 1f, 0.05f, m_wasapiProc, IntPtr.Zero);
                    if (!bFlag)
                    {
                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "BASS_WASAPI_Init = FALSE");
                    }
                    else
                    {
                        BassWasapi.BASS_WASAPI_Start();
                    }                    
                }                

                // A running scan thread is stopped before any new one: clearing the flag and
                // waiting 2080 ms lets its loop exit and null m_ScanThread, so the check below
                // starts a fresh thread when switching on.
                if (m_ScanThread != null)
                {
                    m_bScanThreadFlag = false;
                    System.Threading.Thread.Sleep(m_iInterval + 2000);
                }

                if (bSwitch)
                {
                    tAudioSpectrum.Start();

                    if (m_ScanThread == null)
                    {
                        m_bScanThreadFlag = true;
                        m_ScanThread = new System.Threading.Thread(new ThreadStart(ScanAudioThread));
                        m_ScanThread.Start();
                    }                    
                }
                else
                {
                    tAudioSpectrum.Stop();

                    // Carries the ids of the request last parsed.
                    string strResponXml = GenerateCloseResponseXml(m_xmlInfo);

                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "][" + "Close_Response" + "] " + strResponXml);

                    byte[] sendBytes = Encoding.UTF8.GetBytes(strResponXml);

                    if (m_socket == null)
                    {
                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "][" + "Close_Response" + "] " + "Socket = NULL");
                    }

                    if (m_socket != null && m_socket.Connected == false)
                    {
                        ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "][" + "Close_Response" + "] " + "Connected = FALSE");
                    }

                    // Sent only on a connected socket; the two checks above only log why nothing
                    // was sent.
                    if (m_socket != null && m_socket.Connected)
                        m_socket.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }

            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread each interval: reads the FFT, turns it into band bytes, and
        /// sends them with the parsed ids.
        /// </summary>
        private void AudioSpectrum_Tick(object sender, EventArgs e)
        {
            // A tick that comes while the last one still runs is skipped, so they never share
            // the list and the FFT buffer.
            if (!Monitor.TryEnter(m_spectrumDataList)) return;
            try
            {
                m_spectrumDataList.Clear();

                if (m_xmlInfo == null)
                {
                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "XML Info = NULL");
                    return;
                }

                int i, b0 = 0;
                // BASS_DATA_FFT2048 fills the first 1024 floats of m_fFFT with FFT magnitudes of
                // 2048 captured samples.
                int ret = BassWasapi.BASS_WASAPI_GetData(m_fFFT, (int)BASSData.BASS_DATA_FFT2048);
                // Only a return below -1 stops WASAPI and skips the send; the timer keeps firing.
                if (ret < -1)
                {
                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "BASS_WASAPI_GetData = false");
                    BassWasapi.BASS_WASAPI_Stop(false);
                    return;
                }

                for (i = 0; i < m_iSpectrumLines; i++)
                {
                    float peak = 0;
                    // Band edges grow exponentially: b1 = 2^(i*10/31), running from 1 at i = 0 to
                    // 1024 at i = 31, clamped to 1023. Example: i = 1 gives 2^0.32 ≈ 1.25,
                    // truncated to 1, which is not above b0 = 1, so the next line raises it to 2
                    // and band 1 uses one bin alone.
                    int b1 = (int)Math.Pow(2, i * 10.0 / (m_iSpectrumLines - 1));
                    if (b1 > 1023) b1 = 1023;
                    if (b1 <= b0) b1 = b0 + 1; //make sure it uses at least 1 FFT bin
                    // The 1 + offset skips m_fFFT[0], the DC term; with b0 at most 1022 the
                    // highest index read is 1023, the last element.
                    for (; b0 < b1; b0++)
                        if (peak < m_fFFT[1 + b0])
                            peak = m_fFFT[1 + b0];

                    // The square root lifts quiet levels, then scaling by 765 and subtracting 4
                    // maps the peak to a byte clamped to 0..255. Example: peak 0.01 gives 0.1 *
                    // 765 - 4 = 72.5, stored as 72; peak 0.25 gives 378, clipped to 255; silence
                    // gives -4, clamped to 0.
                    int output = (int)(Math.Sqrt(peak) * 3 * 255 - 4);
                    if (output > 255)
                        output = 255;
                    else if (output < 0)
                        output = 0;

                    m_spectrumDataList.Add((byte)output);
                }

                if (m_spectrumDataList.Count == 0)
                    return;

                // ISO-8859-1 maps each byte 0..255 to the character with the same code, so the 32
                // levels become 32 characters; after the UTF-8 encoding below, characters 128 and
                // up take two bytes each.
                byte[] levels = m_spectrumDataList.ToArray();

                // 產生頻譜字串
                m_xmlInfo.strSpectrum = Encoding.GetEncoding("ISO-8859-1").GetString(levels);
                string strXml = GenerateXml(m_xmlInfo);

                byte[] sendBytes = Encoding.UTF8.GetBytes(strXml);

                if (m_socket == null)
                {
                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Socket = NULL");
                }

                if (m_socket != null && m_socket.Connected == false)
                {
                    ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Connected = FALSE");
                }

                // Each tick sends one whole XML document with no length prefix or delimiter.
                if (m_socket != null && m_socket.Connected)
                    m_socket.Send(sendBytes, sendBytes.Length, SocketFlags.None);

                m_spectrumDataList.Clear();

                // m_iHanctr counts ticks whose overall level equals the previous nonzero level;
                // m_iLastlevel carries the level on to the next tick.
                int level = BassWasapi.BASS_WASAPI_GetLevel();
                if (level == m_iLastlevel && level != 0) m_iHanctr++;
                m_iLastlevel = level;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[" + typeof(AudioSpectrum).Name + "][" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] " + "Exception: " + ex.Message);
            }
            finally { Monitor.Exit(m_spectrumDataList); }
        }
    }
}
