/*
 * Runs a WPF installer window that localises its text from Config.ini and the current culture,
 * then starts an install on a background thread while a BackgroundWorker drives a progress bar.
 * The install thread and the UI share state only through the static Program fields uFlag,
 * bErrorFlag, u_result and szVersion, which the worker and the handlers poll. Install sets a
 * registry value, starts the worker and the install thread, and the worker's progress and
 * completion events switch between the Installing, Success and Error panels. On success,
 * desktop-style shortcuts are created for each device listed in Config.ini, and the user may
 * reboot the computer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using IWshRuntimeLibrary;


namespace FWUpdater
{
    /// <summary>
    /// ProgramWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramWindow : Window
    {
        /// <summary>
        /// Paces the progress bar about once per second; its event handlers are attached in
        /// Window_ContentRendered, not here.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        private Program mProgram = new Program();
        /// <summary>
        /// Runs the static Program.update install routine; it is not started until the Install
        /// button is clicked.
        /// </summary>
        private Thread updateThread = new Thread(Program.update);
        /// <summary>
        /// Loop counter for worker_DoWork, kept as a field and forced to 99 or 100 from inside the
        /// loop.
        /// </summary>
        private int i;
        /// <summary>
        /// Replaced in the constructor by the DisplayName (or DisplayNameML) value read from
        /// Config.ini.
        /// </summary>
        private string _ACModelName = "ELVAVEL Harpe Ace Aim Lab Edition";
        /// <summary>
        /// Subkey under HKLM that GetFrameworkPath reads for the framework's "Installation
        /// location".
        /// </summary>
        private string _ACFrameworkRegKey = "SOFTWARE\\WOW6432Node\\BRIVERIA\\ArmouryDevice";

        /// <summary>
        /// Sends text to an attached debugger, used for trace messages prefixed "[AC Installer]".
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Reads an INI value into retVal, up to size characters, and copies def when the key or
        /// section is absent.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Native logger from WebACLog.dll; WriteLogFile wraps it so a missing or failing DLL only
        /// produces a debug message.
        /// </summary>
        [DllImport("WebACLog.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void WriteLog(string strLog);

        public ProgramWindow()
        {
            InitializeComponent();

            CultureInfo ci = CultureInfo.CurrentCulture;

            UpdateProgress.Minimum = 0;
            UpdateProgress.Maximum = 100;
            // Config.ini is looked up in the process working directory, the same path
            // CreateShortcut uses later.
            string sWorkPath = Directory.GetCurrentDirectory();
            string sFilePath = sWorkPath + "\\" + "Config.ini";


            StringBuilder sVersion = new StringBuilder(256);
            // With no [Device] Version entry the version shown and logged becomes 1.0.0.0.
            GetPrivateProfileString("Device", "Version", "1.0.0.0", sVersion, 256, sFilePath);
            Program.szVersion = sVersion.ToString();

            StringBuilder sDisplayName = new StringBuilder(256);
            GetPrivateProfileString("Device", "DisplayName", "", sDisplayName, 256, sFilePath);
            // For these Chinese culture names the DisplayNameML value overwrites the buffer, and
            // it becomes empty if that key is absent.
            if (ci.Name.ToLower() == "zh-hk" || ci.Name.ToLower() == "zh-mo" || ci.Name.ToLower() == "zh-chs" || ci.Name.ToLower() == "zh-cn")
                GetPrivateProfileString("Device", "DisplayNameML", "", sDisplayName, 256, sFilePath);

            _ACModelName    = sDisplayName.ToString();

            // Any failure while loading localised strings shows the exception message and shuts
            // the application down.
            try
            {
                // GetLanguageString is asked with the lowercased culture name and the English text
                // as key; {0} is then replaced by the display name, e.g. "{0} Installer" becomes
                // "<DisplayName> Installer".
                TxtGadgetName.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "{0} Installer").Replace("{0}", _ACModelName);
                InfoBGD_Content.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Install {0} app to set device configurations.").Replace("{0}", _ACModelName);
                // The version takes the place of {0}, in the English text as in a translation.
                InfoBGD_Status.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Version: v{0}").Replace("{0}", sVersion.ToString()); 
                InfoBGD_BtnClose.Content = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Cancel"); 
                InfoBGD_BtnStart.Content = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Install"); 
                InstallingBGD_Status.Text = InfoBGD_Status.Text; 
                InstallingBGD_Content.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Installing") + "...";  
                SuccessBGD_Status.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Installation Completed");  
                SuccessBGD_Content.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Launch {0} to start device setting.").Replace("{0}", _ACModelName);
                SuccessBGD_BtnClose.Content = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "OK"); 
                SuccessBGD_BtnStart.Content = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Restart Now");
                ErrorBGD_Status.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Installation Failed"); 
                ErrorBGD_Content.Text = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "Please restart the system and retry installation. If the problem persists, please contact BRIVERIA customer support.");

                // Cultures listed here get left-aligned error text; every other culture name,
                // including the neutral and Chinese ones, gets centred text.
                switch (ci.Name.ToLower())
                {
                    case "es-ar":
                    case "es-bo":
                    case "es-cl":
                    case "es-co":
                    case "es-cr":
                    case "es-do":
                    case "es-ec":
                    case "es-sv":
                    case "es-gt":
                    case "es-hn":
                    case "es-mx":
                    case "es-ni":
                    case "es-pa":
                    case "es-py":
                    case "es-pe":
                    case "es-pr":
                    case "es-es":
                    case "es-uy":
                    case "es-ve":
                    case "de-at":
                    case "de-de":
                    case "de-li":
                    case "de-lu":
                    case "de-ch":
                    case "ru-ru":
                    case "nl-be":
                    case "nl-nl":
                    case "pl-pl":
                        ErrorBGD_Content.TextAlignment = TextAlignment.Left;
                        break;
                    default:
                        ErrorBGD_Content.TextAlignment = TextAlignment.Center;
                        break;
                }
                  

                ErrorBGD_BtnClose.Content = MultiLang.getInstance().GetLanguageString(ci.Name.ToLower(), "OK");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Application.Current.Shutdown();
            }

        }
         
        /// <summary>
        /// Wiring happens once the content is rendered, so it is in place before a click on Install
        /// calls RunWorkerAsync; ReportProgress would throw InvalidOperationException if
        /// WorkerReportsProgress were still false.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.worker.WorkerReportsProgress = true;
            this.worker.DoWork += this.worker_DoWork;  
            this.worker.ProgressChanged += this.worker_ProgressChanged;
            this.worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each pass sleeps one second and reports i, so the bar advances about 1% per second
            // until it waits at 99 for the install thread.
            for (i = 0; i <= 100; i++)  
            {
                // While Program.uFlag is false the counter is pinned at 99, so the loop keeps
                // reporting 99 every second instead of ending.
                if (100 <= i && false == Program.uFlag)
                    i = 99;
                // As soon as uFlag turns true, at any step, i jumps to 100; after that report, i++
                // gives 101 and the loop exits.
                if (true == Program.uFlag)
                    i = 100;

                if (this.worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                    (sender as BackgroundWorker).ReportProgress(i);   
                }
            }
        }


        /// <summary>
        /// Raised on the UI thread by BackgroundWorker, so panels and the progress bar can be
        /// changed directly here.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdateProgress.Value = e.ProgressPercentage;
            // An error reported by the install thread takes priority over the progress value; the
            // visibility check means the panels are switched only the first time.
            if (Program.bErrorFlag)
            {
                if (ErrorBGD.Visibility == Visibility.Hidden)
                {
                    ErrorBGD.Visibility = Visibility.Visible;
                    InstallingBGD.Visibility = Visibility.Hidden;
                    SuccessBGD.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Reaching 100 means uFlag was set, and u_result then chooses the panel: 0 shows
                // Success, any other value shows Error.
                if (UpdateProgress.Value == UpdateProgress.Maximum)
                {
                    InstallingBGD.Visibility = Visibility.Hidden;
                    if (Program.u_result == 0)
                        SuccessBGD.Visibility = Visibility.Visible;
                    if (Program.u_result != 0)
                        ErrorBGD.Visibility = Visibility.Visible;
                }
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Shortcuts are only created when the install finished (uFlag) with no error flag; a
            // cancelled run with uFlag false does nothing here.
            if (Program.uFlag && (false == Program.bErrorFlag))
            {
                SuccessBGD.Visibility = Visibility.Visible;
                CreateShortcut();
            } 
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {

            UpdateProgress.Value = 0;
            InstallingBGD.Visibility = Visibility.Visible;
            InfoBGD.Visibility = Visibility.Hidden;

            RegistryKey baseRegistryKey;
            // The 32-bit registry view is opened so the WebAC key lands in the same place on
            // 32-bit and 64-bit Windows.
            baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            RegistryKey Key = baseRegistryKey.OpenSubKey("SOFTWARE\\BRIVERIA\\WebAC", true);
            if (Key == null)
            {
                // Creates the WebAC key with read-write access when it does not exist yet, so the
                // SetValue below always has a key.
                Key = baseRegistryKey.CreateSubKey("SOFTWARE\\BRIVERIA\\WebAC", RegistryKeyPermissionCheck.ReadWriteSubTree);
                OutputDebugString("[AC Installer]  WebAC Key == null ");
            }

            // Writes DisableElraTor as DWORD 1 before the install thread starts.
            Key.SetValue("DisableElraTor", 1, RegistryValueKind.DWord);
            Key.Close();
            baseRegistryKey.Close();
   
            this.worker.RunWorkerAsync();
            // As a background thread it does not keep the process alive once the window closes.
            this.updateThread.IsBackground = true;
            this.updateThread.Start();
        }
        /// <summary>
        /// Stops the install thread before closing the window, whether or not Install was clicked.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.updateThread.Abort();
            this.Close();
        }
        private void BtnReboot_Click(object sender, RoutedEventArgs e)
        {
            this.updateThread.Abort();

            RebootComputer();

            this.Close();
        }

        /// <summary>
        /// Acts only after a successful install (u_result 0); otherwise clicking does nothing.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if( 0 == Program.u_result )
            {
                RebootComputer();
                // Gives the shutdown command two seconds before the window closes.
                Thread.Sleep(2000);
                this.Close();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void RebootComputer()
        {
            try
            {
                // shutdown with /r /t 0 asks Windows to restart at once; if the process cannot be
                // started, its error is shown and the window stays open.
                Process.Start("shutdown", "/r /t 0");//运行重启指令，立即重启
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the framework's install folder from the 32-bit HKLM view; CreateShortcut builds
        /// HomePage.exe target paths from it.
        /// </summary>
        public string GetFrameworkPath()
        {
            RegistryKey baseRegistryKey;
            baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using (baseRegistryKey)
            using (RegistryKey Key = baseRegistryKey.OpenSubKey(_ACFrameworkRegKey))
                return Key.GetValue("Installation location").ToString();
        }

        private bool CreateShortcut()
        {
            string device_path;
            device_path = Directory.GetCurrentDirectory();

            string sConfigFilePath = device_path + "\\" + "Config.ini";
            OutputDebugString("[AC Installer] Config file = " + sConfigFilePath);
            WriteLogFile(" Config file = " + sConfigFilePath);

            StringBuilder sQuantity = new StringBuilder(256);
            // [Shortcut] Count gives the number of numbered entries, defaulting to 0, which
            // creates no shortcuts.
            GetPrivateProfileString("Shortcut", "Count", "0", sQuantity, 256, sConfigFilePath);
            
            int Quantity = int.Parse(sQuantity.ToString());
            try
            { 
                // Entries are read as keys "1" to Count; e.g. Count=2 reads keys 1 and 2, each
                // naming a device folder.
                for (int i = 1; i <= Quantity; i++)
                {
                    StringBuilder sDeviceName = new StringBuilder(256);
                    string sTag = i.ToString();
                    // A missing numbered key yields the folder name NULL.
                    GetPrivateProfileString("Shortcut", sTag, "NULL", sDeviceName, 256, sConfigFilePath);
                    // Each shortcut is written to <working dir>\Device\<name>\shortcut.lnk.
                    string ShortcutPath = device_path + "\\Device\\" + sDeviceName  + "\\shortcut.lnk";

                    // create sortcut
                    try
                    {
                        WshShell shell = new WshShell();  
                        IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(ShortcutPath);  
                        // The target is <framework path>\View\<name>\HomePage.exe, started in its
                        // own folder; GetFrameworkPath reads the registry again for each of these
                        // two properties.
                        shortcut.TargetPath = GetFrameworkPath() + "\\View\\" + sDeviceName + "\\" + "HomePage.exe";
                        shortcut.WorkingDirectory = GetFrameworkPath() + "\\View\\" + sDeviceName  ; 
                        shortcut.Save();  
                    }
                    catch
                    {
                        OutputDebugString("[AC Installer] create shorcut fail.  " + ShortcutPath);
                        WriteLogFile(" create shorcut fail.  " + ShortcutPath);
                    }
                }
            }
            catch (Exception)
            {
                OutputDebugString("[AC Installer] create shorcut fail. 1 ");
                WriteLogFile(" create shorcut fail. 1 ");
            }

            // Once past parsing the count, success is logged and true is returned even if some
            // shortcuts failed.
            OutputDebugString("[AC Installer] create shorcut OK. ");
            WriteLogFile(" create shorcut OK. ");
            return true;
        }

        public void WriteLogFile(string msg)
        {
            try
            {
                
                WriteLog("[" + Program.szVersion + "] " + msg);
            }
            catch (Exception)
            {
                // If the native logger throws, for example when WebACLog.dll cannot be loaded,
                // only a debugger message is emitted.
                OutputDebugString("[AC Installer][" + Program.szVersion + "] can't write log ");
            }
        }
    }
}
