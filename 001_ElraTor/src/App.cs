/*
 * Decides at startup whether this process should run at all, and if so which mode the main window
 * uses. It exits at once if either of two registry DWORD values equals 1. It also exits if a named
 * global mutex already exists. Otherwise the mode is derived from whether either of two UWP
 * packages is installed. The mutex is created in IsDuplicateExecution, kept in a static field, and
 * closed on exit or on the duplicate path. The registry check runs before the mutex is created, so
 * that early exit never touches the mutex.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ElraTor
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static System.Threading.Mutex globalMutex;

        /// <summary>
        /// The checks run in a fixed order: registry mode, then the single-instance mutex, then the
        /// package-based mode. The window is then built. For a command-line argument of -top,
        /// SetShowWindow is called on it only when not in the package-based mode.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (IsIcafeMode())
            {
                Environment.Exit(0);
                return;
            }

            if (IsDuplicateExecution())
            {
                globalMutex.Close();//当 ElraTor.exe 已运行的时候，也要关闭全局互斥锁的句柄，否则 ElraTor.exe 异常退出时，会导致全局互斥锁句柄引用计数不为0，而无法释放
                Environment.Exit(0);
                return;
            }

            bool isMaOnlyMode = IsMaOnlyMode();
            if (isMaOnlyMode)
            {
                AcLogger.getInstance().OutputLogStrA("ModelApp mode");
            }

            // Software rendering is set before the window is constructed, so the whole process
            // renders without hardware acceleration.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            MainWindow mainWindow = new MainWindow(isMaOnlyMode);

            if (!isMaOnlyMode)
            {
                foreach (string arg in e.Args)
                {
                    // The argument is lowercased first, so "-TOP" also matches. Each repeat of the
                    // flag calls SetShowWindow again.
                    if (arg.ToLower() == "-top")
                    {
                        AcLogger.getInstance().OutputLogStrA("command line argument: -top");
                        mainWindow.SetShowWindow();
                    }
                }
            }
        }

        /// <summary>
        /// The first value is read first. If it is not 1, the second is checked, and any other
        /// value returns false.
        /// </summary>
        private bool IsIcafeMode()
        {
            var mode = Registry.GetDwordValue(@"SOFTWARE\WOW6432Node\BRIVERIA\ArmouryCrateLite", "Mode");
            if (mode == 1)
            {
                AcLogger.getInstance().OutputLogStrA("icafe mode");
                return true;
            }

            var mode2 = Registry.GetDwordValue(@"SOFTWARE\BRIVERIA", "ArmouryCrateBusinessMode");
            if (mode2 == 1)
            {
                AcLogger.getInstance().OutputLogStrA("icafe mode");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when neither package family name is installed.
        /// </summary>
        private bool IsMaOnlyMode()
        {
            const string acUwpPackageFamilyName = "B9ECED6F.ArmouryCrate_qmba6cd70vzyy";
            const string acUwpPackageFamilyName2 = "B9ECED6F.ArmouryCrateSE_qmba6cd70vzyy";
            if (Utilities.IsUwpAppInstalled(acUwpPackageFamilyName) || Utilities.IsUwpAppInstalled(acUwpPackageFamilyName2))
            {
                return false;
            }

            return true;
        }

        private bool IsDuplicateExecution()
        {
            //创建互斥量
            bool createdNew;
            // initiallyOwned is true, so the creating thread owns the mutex. The "Global\" prefix
            // makes the name shared across sessions, so createdNew is false whenever any other
            // session's instance already holds it.
            globalMutex = new System.Threading.Mutex(true, "Global\\ElraTorMutex", out createdNew);
            if (!createdNew)
            {
                AcLogger.getInstance().OutputLogStrA("ElraTor.exe already exist");
                return true;
            }

            return false;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            //关闭互斥量句柄
            globalMutex.Close();
        }
    }
}
