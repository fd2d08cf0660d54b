/*
 * Each test run copies a build output folder into a unique temp directory with CopyOf and then
 * runs a program from that copy. Start launches the program under mono with the library preload
 * and IO mapping set, plus any extra variables. Wait wraps Start, drains both output streams,
 * enforces a time limit and returns the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts a built program the way the README does: under Mono, with the Win32 stand-in
    /// preloaded and MONO_IOMAP=all, in a fresh copy of its output folder.
    /// </summary>
    static class Run
    {
        /// <summary>
        /// Root is four folders above the test binaries, and CopyOf resolves its output paths
        /// against it.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public static readonly string Win32 = Path.Combine(Root, "stubs/win32/bin");

        public static string CopyOf(string outputDir)
        {
            // The 32-digit GUID gives each call its own folder, and nothing here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "run-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Path.Combine(Root, outputDir), "*", SearchOption.AllDirectories))
            {
                // The source prefix and its separator are cut off, so Root/out/a/b.dll lands at
                // dir/a/b.dll.
                string to = Path.Combine(dir, file.Substring(Path.Combine(Root, outputDir).Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return dir;
        }

        public static Process Start(string dir, string exe, string args, params string[] env)
        {
            // Arguments are joined with one space and not quoted.
            var info = new ProcessStartInfo("mono", exe + " " + args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Win32, "libkernel32.so");
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = Win32;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Extra variables come as name/value pairs and can override the three defaults above,
            // while an unpaired trailing name is ignored.
            for (int i = 0; i + 1 < env.Length; i += 2)
                info.EnvironmentVariables[env[i]] = env[i + 1];
            return Process.Start(info);
        }

        public static int Wait(string dir, string exe, string args, int seconds, params string[] env)
        {
            using (var p = Start(dir, exe, args, env))
            {
                // Both pipes are read without being awaited, so a chatty child cannot block on a
                // full buffer before it exits.
                p.StandardOutput.ReadToEndAsync();
                p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(seconds * 1000))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " ran past " + seconds + " s");
                }
                return p.ExitCode;
            }
        }
    }
}
