/*
 * Steps a fan speed level between 0 and 3 through a native library loaded from a fixed path under
 * a Program Files folder. getInstance creates the shared Fan, whose constructor sets that path,
 * and once the library file exists it loads the library and binds five exports to delegates.
 * ParseFanXml turns XML into a FanInfo, and Execute maps its SPEED to AccelerateFan or
 * DecelerateFan, each of which starts a thread running ThreadProc. Under one lock, ThreadProc
 * calls Startup the first time, reads the level from fan.ini, moves it by one, loads the matching
 * profile, launches FanOSD and writes the new level back.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ArmourySwAgent
{
    class Fan
    {
        /// <summary>
        /// Each delegate matches a cdecl export taking one string buffer; instances are built from
        /// addresses in getInstance.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StartDelegate(StringBuilder strPath);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CleanDelegate(StringBuilder strPath);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void EnterNormalDelegate(StringBuilder strPath);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LeaveNormalDelegate(StringBuilder strPath);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LoadProfileDelegate(StringBuilder strName);

        private static StartDelegate m_Start;
        private static CleanDelegate m_Clean;
        private static EnterNormalDelegate m_EnterNormal;
        private static LeaveNormalDelegate m_LeaveNormal;
        private static LoadProfileDelegate m_LoadProfile;

        /// <summary>
        /// Zero means the library is not loaded yet; getInstance tries again on each call while it
        /// stays zero.
        /// </summary>
        private static IntPtr m_handle = IntPtr.Zero;

        private static Thread m_thread = null;

        /// <summary>
        /// The last request's function; each worker thread is handed its own when it starts.
        /// </summary>
        private static int iFuncId = 0;
        /// <summary>
        /// Serialises ThreadProc so one request's read, change and write of fan.ini completes
        /// before the next begins.
        /// </summary>
        private static readonly object m_lock = new object();

        /// <summary>
        /// ThreadProc changes the level only for DECELERATE and ACCELERATE; any other id reaches
        /// the default case and reapplies the stored level unchanged.
        /// </summary>
        private const int START = 1;
        private const int CLEAN = 2;
        private const int DECELERATE = 3;
        private const int ACCELERATE = 4;

        /// <summary>
        /// Holds the full path of the library file, not a folder; it is set only when a Fan is
        /// constructed, and every existence check tests it.
        /// </summary>
        private static string m_strDllDir = string.Empty;

        [DllImport("kernel32.dll")]
        public static extern void OutputDebugString(string strMsg);
        [DllImport("shell32.dll")]
        static public extern int ShellExecute(IntPtr hwnd, StringBuilder lpszOp, StringBuilder lpszFile, StringBuilder lpszParams, StringBuilder lpszDir, int FsShowCmd); 
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Both fan.ini and FanOSD\FanOSD.exe are resolved beside the running assembly.
        /// </summary>
        public static string MODULE_DIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        private static Fan m_instance = null;
        /// <summary>
        /// Set once Startup has run; cleared when ThreadProc finds the library file missing, so
        /// Startup runs again if the file returns.
        /// </summary>
        private static bool m_bStart = false;

        public static Fan getInstance()
        {
            if(m_instance == null)
            {
                m_instance = new Fan();
            }

            // Returns without loading while the file is absent, so a later call can still load it
            // once it appears.
            if(!File.Exists(m_strDllDir))
            {
                return m_instance;
            }

            if(m_handle == IntPtr.Zero)
            {
                m_handle = LoadLibrary(m_strDllDir);

                m_Start = (StartDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_handle, "Startup"), typeof(StartDelegate));
                m_Clean = (CleanDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_handle, "Cleanup"), typeof(CleanDelegate));
                m_LoadProfile = (LoadProfileDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_handle, "LoadProfile"), typeof(LoadProfileDelegate));
                m_EnterNormal = (EnterNormalDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_handle, "EnterNormalMode"), typeof(EnterNormalDelegate));
                m_LeaveNormal = (LeaveNormalDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_handle, "LeaveNormalMode"), typeof(LeaveNormalDelegate));
            }
            
            return m_instance;
        }

        /// <summary>
        /// Any constructed Fan replaces the shared instance and sets the library path.
        /// </summary>
        public Fan()
        {
            m_instance = this;

            m_strDllDir = getProgramFilesDir() + @"\ASUS\AI Suite III\DIP4\DIPAwayMode\DIPDLL\DIP4FanAction.dll";
        }

        private static string getProgramFilesDir()
        {
            // A 64-bit process, or a 32-bit one under WOW64 where PROCESSOR_ARCHITEW6432 is set,
            // uses ProgramFiles(x86); only a 32-bit system without it uses ProgramFiles.
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }


        private static void LoadProfile(string strName)
        {
            // The name is copied into a buffer with capacity 512 before being passed to the native
            // LoadProfile.
            StringBuilder str = new StringBuilder(512);
            str.Append(strName);
            m_LoadProfile(str);
        }
        
        public void AccelerateFan()
        {
            // Skips the request, with no thread started, while the library file is missing.
            if(!File.Exists(m_strDllDir))
            {
                return;
            }

            iFuncId = ACCELERATE;

            // Each request gets its own thread; earlier threads are not joined, but the steps take
            // turns, each reading the level the last one stored.
            m_thread = new Thread(ThreadProc);
            // The id goes to the thread as its start argument, so each thread acts on its own
            // request.
            m_thread.Start(iFuncId);
        }

        public void DecelerateFan()
        {
            if(!File.Exists(m_strDllDir))
            {
                return;
            }

            iFuncId = DECELERATE;

            m_thread = new Thread(ThreadProc);
            m_thread.Start(iFuncId);
        }

        static void ThreadProc(object funcId)
        {
            Monitor.Enter(m_lock);
            try
            {
                if(!File.Exists(m_strDllDir))
                {
                    m_bStart = false;
                    return;
                }
                
                // Startup must run before the first profile is loaded; later requests skip it.
                if(m_bStart == false)
                {
                    m_Start(null);

                    m_bStart = true;
                }

                StringBuilder sb = new StringBuilder(512);
                // A missing key or file yields "1": with no fan.ini, an accelerate request moves 1
                // to 2 and loads Turbo.
                GetPrivateProfileString("Fan", "Speed", "1", sb, 512, MODULE_DIR + "\\fan.ini");
                string strSpeed = sb.ToString();
                if(strSpeed.Equals(""))
                {
                    strSpeed="1";
                }
                // Text that is not a number throws here; the catch swallows it, so nothing is
                // applied or written.
                int iSpeed = Convert.ToInt32(strSpeed);

                switch((int)funcId)
                {
                    case DECELERATE:
                        // At the limit the request returns early, with no profile reload, no
                        // display and no write; finally still releases the lock. For example,
                        // decelerating from 0 changes nothing.
                        if(iSpeed > 0)
                        {
                            iSpeed--;                                 
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case ACCELERATE:
                        if(iSpeed < 3)
                        {
                            iSpeed++;                                
                        }
                        else
                        {
                            return;
                        }
                        break;
                    default:
                        break;                         
                }

                string strAppDir = MODULE_DIR + "\\FanOSD\\FanOSD.exe";

                // Levels 0 to 3 pick a profile and a matching FanOSD flag; a stored value outside
                // that range matches no case but is still written back below.
                switch(iSpeed)
                {
                    case 0:
                        LoadProfile("Silent (BRIVERIA)");
                        ACLog.getInstance().WriteLog("[Fan] Silent(BRIVERIA)");

                        ShellExecute(IntPtr.Zero, new StringBuilder("Open"), new StringBuilder(strAppDir), new StringBuilder("-silent"), new StringBuilder(""),1);
                        break;
                    case 1:
                        LoadProfile("Standard (BRIVERIA)");
                        ACLog.getInstance().WriteLog("[Fan] Standard (BRIVERIA)");

                        ShellExecute(IntPtr.Zero, new StringBuilder("Open"), new StringBuilder(strAppDir), new StringBuilder("-standard"), new StringBuilder(""),1);

                        break;
                    case 2:
                        LoadProfile("Turbo (BRIVERIA)");
                        ACLog.getInstance().WriteLog("[Fan] Turbo (BRIVERIA)");

                        ShellExecute(IntPtr.Zero, new StringBuilder("Open"), new StringBuilder(strAppDir), new StringBuilder("-turbo"), new StringBuilder(""),1);

                        break;
                    case 3:
                        LoadProfile("Full Speed (BRIVERIA)");
                        ACLog.getInstance().WriteLog("[Fan] Full Speed (BRIVERIA)");

                        ShellExecute(IntPtr.Zero, new StringBuilder("Open"), new StringBuilder(strAppDir), new StringBuilder("-full"), new StringBuilder(""),1);
                        break;
                }

                // Stored after the profile is applied so the next request starts from this level.
                WritePrivateProfileString("Fan", "Speed", iSpeed+"", MODULE_DIR + "\\fan.ini");
            }
            catch(Exception)
            {
            }
            finally
            {
                // Runs on every path, including the early returns and swallowed exceptions, so
                // later threads are never left waiting on the lock.
                Monitor.Exit(m_lock);
            }
        }

        /// <summary>
        /// Reads /root/fan/speed, so
        /// &lt;root&gt;&lt;fan&gt;&lt;speed&gt;-1&lt;/speed&gt;&lt;/fan&gt;&lt;/root&gt; gives
        /// SPEED -1. Text that is not a number leaves 0. Bad XML or a missing node returns null,
        /// and XmlResolver is null so external references are not resolved.
        /// </summary>
        public FanInfo ParseFanXml(string strXml)
        {
            FanInfo fanInfo = new FanInfo();

            try
            { 
                int iSpeed = 0;

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(strXml);

                int.TryParse(xmldoc.SelectSingleNode("/root/fan/speed").InnerText, out iSpeed);

                fanInfo.SPEED = iSpeed;
            }
            catch(Exception)
            {
                return null;
            }

            return fanInfo;
        }

        /// <summary>
        /// -1 steps down and 1 steps up; any other value returns false. True means only that the
        /// request was handed on, not that the fan changed, since AccelerateFan and DecelerateFan
        /// quietly return when the library is absent.
        /// </summary>
        public bool Execute(FanInfo fanInfo)
        {
            if(fanInfo.SPEED == -1)
            {
                DecelerateFan();
            }
            else if(fanInfo.SPEED == 1)
            {
                AccelerateFan();
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
