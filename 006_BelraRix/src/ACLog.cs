/*
 * Loads the native ACLog_x64.dll from the folder of the running assembly and binds its exported
 * ClearLog and WriteLog functions to cdecl delegates, so managed code writes and prunes logs
 * through one shared instance. getInstance creates that instance on first use, the constructor
 * loads the library at once, and the two public wrappers forward straight to the bound delegates.
 */
using System;
using System.IO;
using System.Reflection;

using System.Net.Sockets;

using System.Runtime.InteropServices;

namespace BelraRix
{
    public class ACLog
    {
        public enum eLogType { LT_PLUGIN = 1 }

        /// <summary>The command ids of /root/command_id (the README's command table).</summary>
        public enum eCmdId
        {
            CID_PLUGIN_LAPTOP_BATTERY = 1,
            CID_PLUGIN_AUDIO_SPECTRUM = 2,
            CID_PLUGIN_AUDIO_SPECTRUM_RGB = 3,
            CID_PLUGIN_AUDIO_SPECTRUM_M704 = 4,
            CID_PLUGIN_SAVE_FONT_AS_IMG = 5,
            CID_PLUGIN_SAVE_FONT_AS_IMG_RGB = 6,
            CID_PLUGIN_SAVE_FONT_AS_IMG_M704 = 7,
            CID_PLUGIN_CONVERT_IMAGE_TO_BINARY = 8,
            CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_RGB = 9,
            CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_RGB8x22 = 10,
            CID_PLUGIN_CONVERT_IMAGE_TO_BINARY_M704 = 11,
            CID_PLUGIN_WIN_NOTIFICATION = 12,
            CID_PLUGIN_WIN_NOTIFICATION_RGB = 13,
            CID_PLUGIN_WIN_NOTIFICATION_M704 = 14,
            CID_PLUGIN_GET_MUSIC_INFO = 15,
            CID_PLUGIN_GET_MUSIC_INFO_RGB = 16,
            CID_PLUGIN_GET_MUSIC_INFO_M704 = 17
        }

        /// <summary>The device ids of /root/pid that get a larger drawing area.</summary>
        public enum ePidDevice
        {
            PID_DEVICE_ORIGIN = 1,
            PID_DEVICE_FOUR_ZONE = 2,
            PID_DEVICE_ONE_ZONE = 3,
            PID_DEVICE_RGB_ORIGIN = 4,
            PID_DEVICE_RGB_FOUR_ZONE = 5,
            PID_DEVICE_RGB_ONE_ZONE = 6,
            PID_DEVICE_M704 = 7,
            PID_DEVICE_M704_V2 = 8,
            PID_DEVICE_M704_V3 = 9
        }

        [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// The export name goes out as an ANSI string, which is the only form GetProcAddress takes.
        /// </summary>
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// CharSet.Unicode lets the marshaller bind this declaration to LoadLibraryW and pass the
        /// full path as UTF-16.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ClearLogDelegate(int nDays);

        /// <summary>
        /// LPWStr passes the text as a null-terminated UTF-16 string; whatever the parameter is
        /// called, WriteLog hands it the log line.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void WriteLogDelegate([MarshalAs(UnmanagedType.LPWStr)] string strDir);

        private ClearLogDelegate m_ClearLog;
        private WriteLogDelegate m_WriteLog;

        private static ACLog m_instance;
        /// <summary>
        /// Lazily creates the shared logger on the first call; later calls return the same object.
        /// </summary>
        public static ACLog getInstance()
        {
            if (m_instance == null)
                m_instance = new ACLog();
            return m_instance;
        }

        private IntPtr m_hDll = IntPtr.Zero;
        /// <summary>
        /// Directory of the running assembly's file, so the DLL is looked for beside it whatever
        /// the current directory is.
        /// </summary>
        private string MODULE_DIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public ACLog()
        {
            // Registering here also makes a direct new ACLog() replace the shared instance.
            m_instance = this;

            LoadDll();
        }

        public bool LoadDll()
        {
            m_hDll = LoadLibrary(MODULE_DIR + "\\ACLog_x64.dll");

            // Exports are looked up by their exact undecorated names ClearLog and WriteLog.
            IntPtr pAddressOfFunctionToCall_ClearLog = GetProcAddress(m_hDll, "ClearLog");
            IntPtr pAddressOfFunctionToCall_WriteLog = GetProcAddress(m_hDll, "WriteLog");

            // GetDelegateForFunctionPointer wraps each raw export address in a callable delegate
            // whose signature and calling convention come from the declared delegate type.
            m_ClearLog = (ClearLogDelegate)Marshal.GetDelegateForFunctionPointer(pAddressOfFunctionToCall_ClearLog, typeof(ClearLogDelegate));
            m_WriteLog = (WriteLogDelegate)Marshal.GetDelegateForFunctionPointer(pAddressOfFunctionToCall_WriteLog, typeof(WriteLogDelegate));

            return true;
        }

        public void ClearLog(int nDays)
        {
            m_ClearLog(nDays);
        }

        public void WriteLog(string strLog)
        {
            m_WriteLog(strLog);
        }
    }
}
