/*
 * Runs a firmware-update form as a single instance, guarded by a named mutex, and returns ExitCode
 * as the process exit code. A second launch opens no form; it finds the first instance's window by
 * its title and posts a message to it. RunningInstance and HandleRunningInstance are another way
 * to find a copy of the same executable and bring its window forward, but Main does not call them.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.IO.Ports;
using Common;

namespace MG400
{
    static class Program
    {
        /// <summary>
        /// Main returns this value after the form closes, so code can set it before closing to
        /// choose the exit code; otherwise it stays 0.
        /// </summary>
        public static int ExitCode = 0;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {         
            bool createdNew;
            // Because initiallyOwned is true, only the process that creates the mutex owns it and
            // sees createdNew as true.
            System.Threading.Mutex mutex = new System.Threading.Mutex(true, "P308_FWUpdateTool", out createdNew);
            if (createdNew)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                int argsCount = args.Length;
                // With exactly one argument, only "-s" starts the form with its flag set to true;
                // any other single argument exits without a form. With zero or several arguments,
                // the form starts without the flag.
                if (argsCount == 1)
                {
                    if (args[0] == "-s")
                        Application.Run(new 子界面.ELVAVELFirmwareUp(true));
                }
                else
                {
                    Application.Run(new 子界面.ELVAVELFirmwareUp());
                }
                // Main releases the mutex only after Application.Run returns, when the form has
                // closed.
                mutex.ReleaseMutex();
            }
            else
            {
                IntPtr proc_wp = FileIO.FindWindow(null, "P308_FWUpdateTool");
                FileIO.PostMessage(proc_wp, 1125, 0, 1000);
            }
            return ExitCode;
        }

        static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex == null) return;
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            if (ex == null) return;
        }

        //返回已有类实例
        public static Process RunningInstance()
        {
            // Any exception during the search, such as when reading another process's MainModule,
            // gives null, the same result as finding no match.
            try
            {
                Process current = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcessesByName(current.ProcessName);

                //遍历与当前进程名称相同的进程列表 
                foreach (Process process in processes)
                {
                    //如果实例已经存在则忽略当前进程 
                    if (process.Id != current.Id)
                    {
                        //保证要打开的进程同已经存在的进程来自同一文件路径
                        if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                        {
                            return process;
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        
        //现实已经存在的进程窗口
        public static void HandleRunningInstance(Process instance)
        {
            FileIO.ShowWindowAsync(instance.MainWindowHandle, 1); //调用api函数，正常显示窗口 

            //将窗体放置最前端
            IntPtr hForeWnd = FileIO.GetForegroundWindow(); //当前窗口句柄 
            int dwCurID = FileIO.GetCurrentThreadId();
            int dwForeID = FileIO.GetWindowThreadProcessId(hForeWnd, IntPtr.Zero);
            // Main joins input with the foreground thread so BringWindowToTop can take effect,
            // then detaches it again.
            FileIO.AttachThreadInput(dwCurID, dwForeID, true);
            FileIO.BringWindowToTop(instance.MainWindowHandle); //将进程所在窗口显示到最前端 
            FileIO.AttachThreadInput(dwCurID, dwForeID, false);
        }
    }
}
