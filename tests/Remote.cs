using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MG400's helpers read their data beside the running exe (Application.StartupPath), which
    /// under the test host is the host's own folder. A test that needs them runs again in
    /// "mono Tests.exe Class Method" from this folder, beside MG400's data, and passes when that
    /// run does.
    /// </summary>
    public static class Remote
    {
        public static int Main(string[] args)
        {
            try
            {
                Type type = typeof(Remote).Assembly.GetType(args[0]);
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine((e.InnerException ?? e).ToString());
                return 1;
            }
        }

        /// <summary>True when the test ran elsewhere (and passed there): the caller returns.</summary>
        public static bool Elsewhere(Type type, [CallerMemberName] string method = null)
        {
            if (File.Exists(Path.Combine(Application.StartupPath, "Tests.exe")))
                return false;
            using (var p = Run.Start(Run.Root + "/tests/bin/Debug/net48", "Tests.exe", type.FullName + " " + method))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, output);
            }
            return true;
        }
    }
}
