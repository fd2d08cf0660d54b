/*
 * Runs a series of installers listed in Config.ini, in the current directory, one after another,
 * and logs progress both to the debugger and through the dialog's log. Main creates the shared
 * ProgramWindow and shows it modally. update, which logs through that window, reads the Package
 * section and checks each item's installed version through GetLocalVersion and VersionCompare. It
 * starts each item that passes and waits for it to exit. A failing exit code stops the series and
 * sets the error flags; otherwise a socket server executable may be launched at the end.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;

namespace FWUpdater
{
    class Program
    {
        [DllImport("FbkGo.dll", EntryPoint = "WriteFeedbackFile", CharSet = CharSet.Auto)]
        private static extern bool WriteFeedbackFile(string szFbkString, string szModuleName, string szOutputPath);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);
        /// <summary>
        /// GetPrivateProfileString copies the key's value into the buffer, or the given default
        /// when the key or file is missing, truncating to the buffer's capacity.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        static string szCurrentPath;
        public static bool cFlag = false;
        /// <summary>
        /// Set to true whenever update finishes, whether all items ran, one failed, or an exception
        /// was caught.
        /// </summary>
        public static bool uFlag = false;
        public static int c_result;
        /// <summary>
        /// Main sets this to -1; update changes it to 0 only after every listed item was processed
        /// without a failing exit code.
        /// </summary>
        public static int u_result;
        /// <summary>
        /// Shared dialog created in Main; update and both helpers log through it, so it must exist
        /// before update runs.
        /// </summary>
        public static ProgramWindow pWindow;
        /// <summary>
        /// Holds the most recent installer process; each new item disposes the previous one before
        /// creating its own.
        /// </summary>
        public static Process m_Process;
        public static Process m_Process1;
        /// <summary>
        /// Set by update when an item returns a failing exit code, or when an exception is thrown
        /// inside the item loop.
        /// </summary>
        public static bool bErrorFlag;
        public static string szFrameworkPath;
        public static string szVersion;

        [STAThread]
        static void Main(string[] args)
        {
            // Resets the status before the dialog opens; ShowDialog blocks until the window
            // closes, and Main then returns.
            cFlag = false;
            uFlag = false;
            u_result = -1;

            pWindow = new ProgramWindow(); 
            pWindow.ShowDialog();
            return;
        }

        public static void update()
        {
            OutputDebugString("[AC Installer] Start Update ------------\n");
            pWindow.WriteLogFile("Start Update ------------\n");

            // Captured once; its name selects both the localized display name and the argument
            // override for one item below.
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;

            //讀取INI的檔名
            szCurrentPath = Directory.GetCurrentDirectory();
            // Config.ini is resolved against the process working directory, not the executable's
            // folder.
            string iniFilename = szCurrentPath + @"\Config.ini";
            OutputDebugString("[AC Installer] Config file = " + iniFilename);
            pWindow.WriteLogFile(" Config file = " + iniFilename);
            //讀取資料用
            string exeFilename;
            StringBuilder InstallPath = new StringBuilder(256);
            StringBuilder FileName = new StringBuilder(256);
            StringBuilder Parameter = new StringBuilder(256);
            StringBuilder ExecuteFramework = new StringBuilder(256);
            StringBuilder FileVer = new StringBuilder(256);
            StringBuilder IndexReg = new StringBuilder(256);
            StringBuilder IndexRegKey = new StringBuilder(256);
            StringBuilder DisplayName = new StringBuilder(256);
            //讀取安裝數量及安裝資料
            GetPrivateProfileString("Device", "DisplayName", "", DisplayName, 256, iniFilename);
            // Only zh-HK, zh-MO, zh-CHS and zh-CN read DisplayNameML; if that key is absent, the
            // buffer receives the empty default.
            if (cultureInfo.Name.ToLower() == "zh-hk" || cultureInfo.Name.ToLower() == "zh-mo" || cultureInfo.Name.ToLower() == "zh-chs" || cultureInfo.Name.ToLower() == "zh-cn")
            {
                GetPrivateProfileString("Device", "DisplayNameML", "", DisplayName, 256, iniFilename);
            }
            // The InstallPath buffer first carries the item count, and its "0" default makes a
            // missing Count run no items. The same buffer is then reused for each item's path
            // inside the loop.
            GetPrivateProfileString("Package", "Count", "0", InstallPath, 256, iniFilename);
            GetPrivateProfileString("Device", "ExecuteFramework", "1", ExecuteFramework, 256, iniFilename);
            // int.Parse runs before the try block, so a non-numeric Count throws out of update.
            int itemCount = int.Parse(InstallPath.ToString());
            
            //執行
            try
            {
                // Items are numbered from 1 to Count, so Count=3 reads Item_Path1 through
                // Item_Path3 plus the matching Name, Param, Ver, Reg and RegKey keys.
                for (int Count = 1; Count <= itemCount; Count++)
                {
                    string Index_Pat = "Item_Path" + Count;
                    string Index_Nam = "Item_Name" + Count;
                    string Index_Par = "Item_Param" + Count;
                    string Index_Ver = "Item_Ver" + Count;
                    string Index_Reg = "Item_Reg" + Count;
                    string Index_RegKey = "Item_RegKey" + Count;
                    // Missing keys fall back to "NULL" or an empty string; "NULL" in Item_Reg
                    // later means the version check is skipped.
                    GetPrivateProfileString("Package", Index_Pat, "NULL", InstallPath, 256, iniFilename);
                    GetPrivateProfileString("Package", Index_Nam, "NULL", FileName, 256, iniFilename);
                    GetPrivateProfileString("Package", Index_Par, "", Parameter, 256, iniFilename);
                    GetPrivateProfileString("Package", Index_Ver, "NULL", FileVer, 256, iniFilename);
                    GetPrivateProfileString("Package", Index_Reg, "NULL", IndexReg, 256, iniFilename);
                    GetPrivateProfileString("Package", Index_RegKey, "", IndexRegKey, 256, iniFilename);

                    //檢查讀取是否正確
                    OutputDebugString("[AC Installer] Install file (" + Index_Pat + ") = " + InstallPath.ToString());
                    OutputDebugString("[AC Installer] Install file (" + Index_Nam + ") = " + FileName.ToString());
                    OutputDebugString("[AC Installer] Install file (" + Index_Par + ") = " + Parameter.ToString());
                    OutputDebugString("[AC Installer] Install file (" + Index_Ver + ") = " + FileVer.ToString());
                    OutputDebugString("[AC Installer] Install file (" + Index_Reg + ") = " + IndexReg.ToString());
                    OutputDebugString("[AC Installer] Install file (" + Index_RegKey + ") = " + IndexRegKey.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_Pat + ") = " + InstallPath.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_Nam + ") = " + FileName.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_Par + ") = " + Parameter.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_Ver + ") = " + FileVer.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_Reg + ") = " + IndexReg.ToString());
                    pWindow.WriteLogFile(" Install file (" + Index_RegKey + ") = " + IndexRegKey.ToString());

                    //執行檔案
                    exeFilename = szCurrentPath + @"\" + InstallPath.ToString() + "\\" + FileName.ToString();
                    OutputDebugString("[AC Installer] Install file (" + Count + ") = " + exeFilename);
                    pWindow.WriteLogFile(" Install file (" + Count + ") = " + exeFilename);

                    // Installing is the default; it is turned off only when a local version is
                    // found and the package version is not newer.
                    bool boolInstall = true;

                    // An Item_Reg of "NULL", the default, skips the registry lookup entirely.
                    if (IndexReg.ToString().CompareTo("NULL") != 0)
                    {
                        string strLocalVer = GetLocalVersion(IndexReg.ToString(), IndexRegKey.ToString());
                        if (strLocalVer.CompareTo("0.0.0.0") != 0)
                        {
                            boolInstall = VersionCompare(FileVer.ToString(), strLocalVer);
                        }
                        if (boolInstall)
                        {
                            OutputDebugString("[AC Installer] result = True -- VersionCompare LocalVer: " + strLocalVer + " FileVer:" + FileVer.ToString());
                            pWindow.WriteLogFile(" result = True -- VersionCompare LocalVer: " + strLocalVer + " FileVer:" + FileVer.ToString());
                        }
                        else
                        {
                            OutputDebugString("[AC Installer] result = False -- VersionCompare LocalVer: " + strLocalVer + " FileVer:" + FileVer.ToString());
                            pWindow.WriteLogFile(" result = False -- VersionCompare LocalVer: " + strLocalVer + " FileVer:" + FileVer.ToString());
                        }
                    }

                    // Only the current directory's existence is tested here, together with the
                    // version decision.
                    if ((Directory.Exists(szCurrentPath) == true) && boolInstall)
                    {
                        // The previous item's process has ended; its handle is released first.
                        if (m_Process != null) m_Process.Dispose();
                        m_Process = new Process();
                        m_Process.StartInfo.WorkingDirectory = InstallPath.ToString();
                        m_Process.StartInfo.FileName = exeFilename;
                        m_Process.StartInfo.Arguments = Parameter.ToString();

                        // For the item whose Item_Reg is "WebAC", the same cultures as above
                        // replace its configured arguments with "ML".
                        if (IndexReg.ToString().CompareTo("WebAC") == 0)
                        {
                            if (cultureInfo.Name.ToLower() == "zh-hk" || cultureInfo.Name.ToLower() == "zh-mo" || cultureInfo.Name.ToLower() == "zh-chs" || cultureInfo.Name.ToLower() == "zh-cn")
                            {
                                m_Process.StartInfo.Arguments = "ML";
                            }
                        }

                        m_Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        m_Process.Start();
                        // Waiting here makes the items run strictly one after another in INI
                        // order, and ExitCode can only be read after exit.
                        m_Process.WaitForExit();

                        //檢查是否有錯誤
                        if ((m_Process.ExitCode != 0) && (m_Process.ExitCode != 255) && (InstallPath.ToString().ToUpper().CompareTo("TOOLS") != 0))
                        {
                            // Exit codes 0 and 255 count as success, and items from a path named
                            // TOOLS (any case) never fail the run. Any other code stops the loop
                            // early, leaves u_result at -1, and skips the launch at the end.
                            uFlag = true;

                            bErrorFlag = true;
                            return;
                        }
                    }
                }
                
                // Reached only when every item either ran successfully or was skipped by the
                // version check.
                u_result = 0;
                uFlag = true;
            }
            catch(Exception)
            {
                // Exceptions such as a missing installer file or an unparsable version string end
                // the loop; the launch step below still runs afterwards.
                uFlag = true;
                bErrorFlag = true;
            }
        
            //FW更新可能會影響App的RunFramework執行，所以在這邊判斷是否執行FW
            if (ExecuteFramework.ToString() == "1")
            {
                // Reached after a completed loop or a caught exception, never after an exit-code
                // failure. ExecuteFramework defaults to "1", so the server starts unless
                // Config.ini sets another value.
                OutputDebugString("[AC Installer]  B4 GetSocketServerPath ");
                pWindow.WriteLogFile("  B4 GetSocketServerPath ");
                // The directory comes from the window's framework path plus a fixed subfolder, and
                // is used as the working directory.
                szFrameworkPath = pWindow.GetFrameworkPath() + @"\dll\ArmourySocketServer";//Get armour path
                OutputDebugString("[AC Installer]  Program.szFrameworkPath = " + szFrameworkPath);
                pWindow.WriteLogFile("  Program.szFrameworkPath = " + szFrameworkPath);
                m_Process1 = new Process();
                m_Process1.StartInfo.WorkingDirectory = szFrameworkPath;
                m_Process1.StartInfo.FileName = "ArmourySocketServer.exe";
                m_Process1.StartInfo.Arguments = "";
                m_Process1.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Started without waiting for exit; its handle stays in m_Process1.
                m_Process1.Start();
                OutputDebugString("[AC Installer]  execute  ArmourySocketServer.exe Done. ");
                pWindow.WriteLogFile("  execute  ArmourySocketServer.exe Done. ");
            }

            OutputDebugString("[AC Installer] ------------ End Update\n");
            pWindow.WriteLogFile(" ------------ End Update\n");
        }

        static bool VersionCompare(string strInstallVer, string strLocalVer)
        {
            Version InstallVer = new Version(strInstallVer);
            Version LocalVer = new Version(strLocalVer);

            if (InstallVer.CompareTo(LocalVer) > 0)
            {
                OutputDebugString("[AC Installer][VersionCompare] can install OOO.");
                pWindow.WriteLogFile("[VersionCompare] can install OOO.");

                return true;
            }
            else
            {
                OutputDebugString("[AC Installer][VersionCompare] can't install XXX.");
                pWindow.WriteLogFile("[VersionCompare] can't install XXX.");

                return false;
            }
        }

        static string GetLocalVersion(string IndexReg, string IndexRegKey)
        {
            // Returned when no registry key opens, which update reads as nothing installed.
            string strReadVersion = "0.0.0.0";
            
            // The subkey path is built from Item_Reg and Item_RegKey, and the key is opened with
            // write access requested even though it is only read.
            RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BRIVERIA" + @"\" + IndexReg + @"\" + IndexRegKey, true);

            // HAL items (any case) are looked up under a fixed CLSID path in HKEY_CLASSES_ROOT
            // instead; the first key is closed before being replaced.
            if(IndexReg.ToUpper().CompareTo("HAL") == 0)
            {
                if (Key != null) Key.Close();
                Key = Registry.ClassesRoot.OpenSubKey("CLSID\\{9C9E903E-BBC7-4A0E-8326-ED6AC85B9FCC}\\Instance\\{E9BBD754-6CF4-492E-BA89-782177A2771B}\\Instance" + @"\" + IndexRegKey, true);
            }

            if (Key != null)
            {
                // The Version value is returned as text and later parsed by VersionCompare, so it
                // needs a dotted numeric form.
                strReadVersion = Key.GetValue("Version").ToString();
                Key.Close();


                OutputDebugString("[AC Installer] RegKey : " + IndexReg + @"\" + IndexRegKey + " RegVer : " + strReadVersion);
                pWindow.WriteLogFile(" RegKey : " + IndexReg + @"\" + IndexRegKey + " RegVer : " + strReadVersion);
            }

            return strReadVersion;
        }
    }
}
