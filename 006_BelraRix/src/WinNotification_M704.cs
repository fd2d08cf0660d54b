/*
 * Watches Windows toast notifications and reports over a socket whether alarm, calendar or mail
 * toasts are present. ParseXml turns a request document into an XmlInfo. ResponseWinNotification
 * then stores that XmlInfo with the socket and, when its switch is 1, starts a repeating timer
 * whose interval is the cycle time in milliseconds. On each tick, OnTimedEvent gets listener
 * access once, checks the current toasts against the per-kind settings, builds a reply with
 * GenerateXml and sends it on the stored socket. The timer handler reads m_socket and m_xmlInfo,
 * so ResponseWinNotification must run before any tick, and each new call replaces both for every
 * later tick.
 */
namespace BelraRix
{
    using System;
    using System.Net.Sockets;
    using System.Xml;
    using System.Runtime.InteropServices;
    using System.Timers;
    using Windows.Foundation.Metadata;
    using Windows.UI.Notifications;
    using Windows.UI.Notifications.Management;
    using System.Collections.Generic;

    internal class WinNotification_M704
    {
        /// <summary>
        /// Settings carried by one request. Each int stays 0 when its element is missing or is not
        /// a valid integer, since TryParse writes 0 on failure, and the serial number stays empty.
        /// </summary>
        public class XmlInfo
        {
            public int iVid;
            public int iPid;
            public string strDeviceSN = string.Empty;
            public int iCmdId;
            public int iNotification_Mail;
            public int iNotification_Alarm;
            public int iNotification_Calendar;
            /// <summary>
            /// Timer interval in milliseconds; it also sets the look-back window for calendar and
            /// mail toasts in OnTimedEvent.
            /// </summary>
            public int iCycleTime;
            /// <summary>
            /// Only 1 starts the timer; any other value leaves reporting stopped after
            /// ResponseWinNotification.
            /// </summary>
            public int iSwitch;
        }

        /// <summary>
        /// Static, so every instance shares the listener obtained on the first tick that requests
        /// access.
        /// </summary>
        private static UserNotificationListener m_listener;
        private static WinNotification_M704  m_instance;
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Creates the shared instance on first use. The public constructor also assigns
        /// m_instance, so the most recently constructed instance is the one returned.
        /// </summary>
        public static WinNotification_M704 getInstance()
        {
            if (m_instance == null)
                m_instance = new WinNotification_M704();
            return m_instance;
        }

        private XmlInfo m_xmlInfo = null;
        private System.Timers.Timer m_tNotify = null;
        /// <summary>
        /// Set once listener access is being requested or has been granted for this instance; see
        /// the handling in OnTimedEvent.
        /// </summary>
        private bool m_bFlag = false;
        private Socket m_socket = null;
        public WinNotification_M704()
        {
            m_instance = this;
        }

        /// <summary>
        /// For the other device families' notifiers, which keep their own instance.
        /// </summary>
        protected WinNotification_M704(bool bOtherFamily)
        {
        }

        /// <summary>
        /// Reads each setting from a fixed path under /root. A malformed document is logged and
        /// returns the fields filled so far, which is all defaults when LoadXml itself throws.
        /// Example:
        /// &lt;root&gt;&lt;switch&gt;1&lt;/switch&gt;&lt;cycle_time&gt;3000&lt;/cycle_time&gt;&lt;/root&gt;
        /// gives iSwitch 1, iCycleTime 3000 and zeros elsewhere.
        /// </summary>
        public XmlInfo ParseXml(string strXml)
        {
            bool bRet;
            XmlInfo xmlInfo = new XmlInfo();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml);

                XmlNode Vid = doc.SelectSingleNode("/root/vid");
                if (Vid != null)
                    bRet = Int32.TryParse(Vid.InnerText, out xmlInfo.iVid);

                XmlNode Pid = doc.SelectSingleNode("/root/pid");
                if (Pid != null)
                    bRet = Int32.TryParse(Pid.InnerText, out xmlInfo.iPid);

                // A missing device_sn element gives an empty string, never null, which GenerateXml
                // relies on when it calls Equals on the value.
                XmlNode SN = doc.SelectSingleNode("/root/device_sn");
                if (SN != null)
                    xmlInfo.strDeviceSN = SN.InnerText;
                else
                    xmlInfo.strDeviceSN = "";

                XmlNode CmdId = doc.SelectSingleNode("/root/command_id");
                if (CmdId != null)
                    bRet = Int32.TryParse(CmdId.InnerText, out xmlInfo.iCmdId);

                XmlNode Notification_Mail = doc.SelectSingleNode("/root/notification_mail");
                if (Notification_Mail != null)
                    bRet = Int32.TryParse(Notification_Mail.InnerText, out xmlInfo.iNotification_Mail);

                XmlNode Notification_Alarm = doc.SelectSingleNode("/root/notification_alarm");
                if (Notification_Alarm != null)
                    bRet = Int32.TryParse(Notification_Alarm.InnerText, out xmlInfo.iNotification_Alarm);
                
                XmlNode Notification_Calendar = doc.SelectSingleNode("/root/notification_calendar");
                if (Notification_Calendar != null)
                    bRet = Int32.TryParse(Notification_Calendar.InnerText, out xmlInfo.iNotification_Calendar);

                XmlNode Cycle_Time = doc.SelectSingleNode("/root/cycle_time");
                if (Cycle_Time != null)
                    bRet = Int32.TryParse(Cycle_Time.InnerText, out xmlInfo.iCycleTime);

                XmlNode Switch = doc.SelectSingleNode("/root/switch");
                if (Switch != null)
                    bRet = Int32.TryParse(Switch.InnerText, out xmlInfo.iSwitch);

            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[WinNotofication][PaserXml] Exception = " + ex.Message);
            }
            return xmlInfo;
        }

        /// <summary>
        /// Builds the reply from the stored request (vid, pid, serial number, command id) plus the
        /// three flags found on this tick. On any exception it logs and returns an empty string.
        /// </summary>
        private string GenerateXml(int  iAlarm, int iCalendar, int iMail)   
        {
            string strXml = "";
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", "no");
                // The document is still empty here, so DocumentElement is null and InsertBefore
                // puts the declaration first; the root element appended next follows it.
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(dec, root);

                XmlElement roots = doc.CreateElement(string.Empty, "root", string.Empty);
                doc.AppendChild(roots);

                XmlElement Vid1 = doc.CreateElement(string.Empty, "vid", string.Empty);
                XmlText textVid = doc.CreateTextNode(m_xmlInfo.iVid.ToString());
                Vid1.AppendChild(textVid);
                roots.AppendChild(Vid1);

                XmlElement Pid1 = doc.CreateElement(string.Empty, "pid", string.Empty);
                XmlText textPid = doc.CreateTextNode(m_xmlInfo.iPid.ToString());
                Pid1.AppendChild(textPid);
                roots.AppendChild(Pid1);

                // The serial number element is written only when a value was received that is
                // neither empty nor all zeros.
                if (!m_xmlInfo.strDeviceSN.Equals("") && !m_xmlInfo.strDeviceSN.Equals("000000000000"))
                {
                    XmlElement SN = doc.CreateElement(string.Empty, "sn", string.Empty);
                    XmlText textSN = doc.CreateTextNode(m_xmlInfo.strDeviceSN);
                    SN.AppendChild(textSN);
                    roots.AppendChild(SN);
                }

                XmlElement CmdId = doc.CreateElement(string.Empty, "command_id", string.Empty);
                XmlText textCmdId = doc.CreateTextNode(m_xmlInfo.iCmdId.ToString());
                CmdId.AppendChild(textCmdId);
                roots.AppendChild(CmdId);
  
                XmlElement Alarm = doc.CreateElement(string.Empty, "notification_alarm", string.Empty);
                XmlText textAlarm = doc.CreateTextNode(iAlarm.ToString());
                Alarm.AppendChild(textAlarm);
                roots.AppendChild(Alarm);

                XmlElement Calendar = doc.CreateElement(string.Empty, "notification_calendar", string.Empty);
                XmlText textCalendar = doc.CreateTextNode(iCalendar.ToString());
                Calendar.AppendChild(textCalendar);
                roots.AppendChild(Calendar);

                XmlElement Mail = doc.CreateElement(string.Empty, "notification_mail", string.Empty);
                XmlText textMail = doc.CreateTextNode(iMail.ToString());
                Mail.AppendChild(textMail);
                roots.AppendChild(Mail);

                // OuterXml includes the declaration, so the reply begins with the version, UTF-8
                // encoding and standalone="no" attributes set above.
                strXml = doc.OuterXml;
            }
            catch (Exception ex)
            {
                ACLog.getInstance().WriteLog("[WinNotofication][GenerateXml] Exception = " + ex.Message);
            }
            return strXml;
        }

        /// <summary>
        /// Stops and drops any running timer first, so only one timer keeps firing across repeated
        /// requests. A fresh timer starts only when iSwitch is 1, so a request with any other
        /// switch value just turns reporting off. A cycle time of 0 or less makes the Timer
        /// constructor throw ArgumentException, which is not caught here.
        /// </summary>
        public void ResponseWinNotification(Socket socket, XmlInfo xmlInfo)
        {
            m_socket = socket;
            m_xmlInfo = xmlInfo;
            if (m_tNotify != null)
            {
                m_tNotify.Stop();
                m_tNotify = null;
                ACLog.getInstance().WriteLog("[WinNotofication][ResponseWinNotification] ResponseWinNotification = Stop");
            }

            if (m_xmlInfo.iSwitch == 1)
            {
                if (m_tNotify == null)
                {
                    // AutoReset keeps its default of true, so Elapsed fires every iCycleTime
                    // milliseconds on a thread-pool thread until Stop is called.
                    m_tNotify = new System.Timers.Timer((double)m_xmlInfo.iCycleTime);
                    m_tNotify.Elapsed += OnTimedEvent;
                    m_tNotify.Start();
                    ACLog.getInstance().WriteLog("[WinNotofication][ResponseWinNotification] ResponseWinNotification = Start");
                }
            }
        }

        /// <summary>
        /// Runs once per tick on a thread-pool thread. Because it is async void, nothing awaits it,
        /// so the whole body sits inside the try and failures are only logged.
        /// </summary>
        private async void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                if (!m_socket.Connected)
                {
                    ((System.Timers.Timer)source).Stop();
                    // The identity check stops a tick from an older, already replaced timer from
                    // clearing the newer timer that ResponseWinNotification installed.
                    if (m_tNotify == source) m_tNotify = null;
                    return;
                }

                int iAlarm = 0;
                int iCalendar = 0;
                int iMail = 0;
                // Access is requested only on the first tick; m_bFlag is set before the await, so
                // later ticks that fire during the request skip it and use m_listener directly. A
                // failed request clears it again, so the next request asks once more.
                if (!m_bFlag)
                {
                    m_bFlag = true;


                    // On systems without the listener API the timer stops and the flag is cleared,
                    // so a later request will check again.
                    if (!ApiInformation.IsTypePresent("Windows.UI.Notifications.Management.UserNotificationListener"))
                    {
                        ((System.Timers.Timer)source).Stop();
                        if (m_tNotify == source) m_tNotify = null;
                        m_bFlag = false;
                        return;
                    }

                    m_listener = UserNotificationListener.Current;
                    UserNotificationListenerAccessStatus eStatus = await m_listener.RequestAccessAsync();

                    if (eStatus != UserNotificationListenerAccessStatus.Allowed)
                    {
                        ((System.Timers.Timer)source).Stop();
                        if (m_tNotify == source) m_tNotify = null;
                        m_bFlag = false;
                        return;
                    }
                }

                // Returns every toast currently held for the user, not only new ones, which is why
                // calendar and mail use a time window below.
                IReadOnlyList<UserNotification> notifs = await m_listener.GetNotificationsAsync(NotificationKinds.Toast);
                foreach (var notif in notifs)
                {
                    string strAppName = notif.AppInfo.DisplayInfo.DisplayName;
                    string strAppUser = notif.AppInfo.AppUserModelId;
                    string strAppId = notif.AppInfo.Id;
                    int iNowYear = System.DateTime.Now.Year;
                    int iNowMonth = System.DateTime.Now.Month;
                    int iNowDay = System.DateTime.Now.Day;
                    int iNowHour = System.DateTime.Now.Hour;
                    int iNowMinute = System.DateTime.Now.Minute;
                    int iNowSecond = System.DateTime.Now.Second;

                    int iYear = notif.CreationTime.Year;
                    int iMonth = notif.CreationTime.Month;
                    int iDay = notif.CreationTime.Day;
                    int iHour = notif.CreationTime.Hour;
                    int iMinute = notif.CreationTime.Minute;
                    int iSecond = notif.CreationTime.Second;
                    // Look-back window in whole seconds, one more than the cycle length. For
                    // example, iCycleTime 3000 gives 3000/1000 + 1 = 4, and 2500 gives 2 + 1 = 3,
                    // so the window is always longer than the gap between ticks.
                    int iRepeat = ((int)m_xmlInfo.iCycleTime / 1000)+1;

                    // Each toast matches at most one branch, and the flags only go from 0 to 1
                    // during the loop, so one matching toast is enough. Alarm toasts have no time
                    // check, so the flag stays 1 on every tick while an alarm toast remains
                    // listed.
                    if (strAppUser.Equals("Microsoft.WindowsAlarms_8wekyb3d8bbwe!App") &&
                        m_xmlInfo.iNotification_Alarm == 1)
                        iAlarm = 1;
                    else if (strAppUser.Equals("microsoft.windowscommunicationsapps_8wekyb3d8bbwe!microsoft.windowslive.calendar") &&
                        m_xmlInfo.iNotification_Calendar == 1)
                    {
                        // Counts only when the notification arrived within the last iRepeat
                        // seconds, across a minute's end too, so each calendar toast is reported
                        // on about one tick rather than for as long as it stays in the Action
                        // Center.
                        if ((DateTimeOffset.Now - notif.CreationTime).TotalSeconds < iRepeat)
                            iCalendar = 1;
                    }
                    else if ((strAppUser.Equals("Microsoft.Office.OUTLOOK.EXE.15") ||
                              strAppUser.Equals("Microsoft.Office.OUTLOOK.EXE.16") ||
                              strAppUser.Equals("microsoft.windowscommunicationsapps_8wekyb3d8bbwe!microsoft.windowslive.mail") ||
                              strAppUser.Equals("Microsoft.OutlookForWindows_8wekyb3d8bbwe!Microsoft.OutlookforWindows")) &&
                              m_xmlInfo.iNotification_Mail == 1)
                    {
                        // Same window as calendar: with iRepeat 4, a mail toast created 3.5 s ago
                        // sets iMail, while one created 5 s ago does not.
                        if ((DateTimeOffset.Now - notif.CreationTime).TotalSeconds < iRepeat)
                            iMail = 1;
                    }
                }

                // A reply is built and sent on every tick, even when all three flags are 0; only
                // ticks with a flag set are logged.
                string strXml = GenerateXml(iAlarm, iCalendar, iMail);
                if ((iAlarm == 1) || (iCalendar == 1) ||  (iMail == 1))                    
                    ACLog.getInstance().WriteLog("[WinNotofication][OnTimedEvent]"+ strXml);
                byte[] bData = System.Text.Encoding.UTF8.GetBytes(strXml);
                if (m_socket == null)
                    ACLog.getInstance().WriteLog("[WinNotofication][OnTimedEvent] Socket = null");
                if (!m_socket.Connected)
                    ACLog.getInstance().WriteLog("[WinNotofication][OnTimedEvent] Socket Connected = FALSE");
                // Sends the raw UTF-8 bytes of the reply with no length prefix or terminator
                // added.
                if (m_socket != null && m_socket.Connected)
                    m_socket.Send(bData, bData.Length, SocketFlags.None);
            }
            catch ( Exception ex)
            {
                ACLog.getInstance().WriteLog("[WinNotofication][OnTimedEvent] Exception = " + ex.Message);
            }
        }
    }
}
