/*
 * Reads an install folder from the 32-bit HKLM registry view and a device name from Setup.ini
 * beside the running executable, then writes shortcut.lnk into that same folder, pointing at
 * HomePage.exe under the install folder's View\<device name> subfolder. Success or failure is
 * reported only through OutputDebugString, and nothing is thrown to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Shortcute
{
    static class Program
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, String filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern long WritePrivateProfileString(String section, String key, String val, String filePath);
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registry32 view is opened and the subkey path itself names WOW6432Node, so the key
            // read is the 32-bit redirected one; a missing key or value is logged as a failure and
            // no shortcut is written.
            var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var deviceKey = localMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\BRIVERIA\ArmouryDevice");
            if (deviceKey == null || deviceKey.GetValue("Installation location") == null)
            {
                OutputDebugString("[AC Installer] create shorcut fail.  no installation location");
                return;
            }
            // ToString is applied to the value, so a registry value that is not a string still
            // yields text.
            string installDir = deviceKey.GetValue("Installation location").ToString();
            string exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string iniFile = exeDir + @"\Setup.ini";
            StringBuilder DeviceName = new StringBuilder(256);
            string LinkPath = null;

            // If Setup.ini or its Device/Name key is absent, DeviceName stays empty and the target
            // becomes installDir\View\\HomePage.exe. Values longer than the 256-character buffer
            // are cut short.
            GetPrivateProfileString("Device", "Name", "", DeviceName, 256, iniFile);
            //第一個是Section名稱,第二個是Key的名稱,第三個先寫"",第四個是指key的值，第五個是指值的containter字數，第六個是指檔案的位置

            LinkPath = exeDir + @"\shortcut.lnk";
            try
            {
                var shell = new IWshRuntimeLibrary.WshShell();
                // CreateShortcut only prepares the shortcut object in memory, and the .lnk file is
                // written when Save runs.
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(LinkPath);

                // For example, installDir C:\App with name X gives C:\App\View\X\HomePage.exe.
                shortcut.TargetPath = installDir + @"\View\" + DeviceName + @"\HomePage.exe";
                shortcut.WorkingDirectory = installDir + @"\View\" + DeviceName;
                shortcut.Save();
                OutputDebugString("[AC Installer] create shorcut success.  "+ LinkPath);
                
               
            }
            catch
            {
                // Any exception from creating the COM object, setting its properties or saving
                // lands here and is swallowed after logging.
                OutputDebugString("[AC Installer] create shorcut fail.  "+LinkPath);
            }      
            
        }
    }
}
