/*
 * Runs the built fan example as a separate process, one fresh copy per request. Request lays out
 * the copy: the fan action DLL under a private pf folder, and optionally a fan.ini holding the
 * starting speed. It then starts FanExample.exe with the XML request and returns its exit code.
 * Read then inspects files in the folder of the latest Request, so it must follow Request. The
 * tests check that only a step up from the lowest level loads a profile and calls the shell, and
 * they check the exit codes for refused and malformed requests.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the Fan example as a caller of Fan: the XML request in, the fan DLL stand-in under a
    /// ProgramFiles(x86) of the test's own, fan.ini beside Fan.dll.
    /// </summary>
    public class FanTests
    {
        /// <summary>
        /// Set by each Request and read by Read; it always points at the most recent copy.
        /// </summary>
        static string dir;

        static int Request(string xml, string speedBefore)
        {
            dir = Run.CopyOf("003_ArmourySwAgent/example/bin/Debug/net48");
            string dll = Path.Combine(dir, "pf/ASUS/AI Suite III/DIP4/DIPAwayMode/DIPDLL");
            Directory.CreateDirectory(dll);
            File.Copy(Path.Combine(Run.Win32, "DIP4FanAction.dll"), Path.Combine(dll, "DIP4FanAction.dll"));
            // A null speedBefore leaves fan.ini absent, so the program starts from whatever speed
            // it assumes without the file.
            if (speedBefore != null)
                File.WriteAllText(Path.Combine(dir, "fan.ini"), "[Fan]\r\nSpeed=" + speedBefore + "\r\n");
            // The XML is quoted so it arrives as one argument. The trailing pairs point
            // ProgramFiles(x86) at the private pf folder and WIN32_SHELL_LOG at shell.log inside
            // the copy.
            return Run.Wait(dir, "FanExample.exe", "\"" + xml + "\"", 60, "ProgramFiles(x86)", Path.Combine(dir, "pf"),
                "WIN32_SHELL_LOG", Path.Combine(dir, "shell.log"));
        }

        static string Read(string file)
        {
            string path = Path.Combine(dir, file);
            // A missing file reads as "", so checks for absent output need no existence test.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void SpeedUpStepsTheFanFromStandardToTurbo()
        {
            // With no fan.ini, speed 1 leaves Speed=2, loads the Turbo profile in the DLL log and
            // runs the OSD with -turbo.
            Assert.Equal(0, Request("<root><fan><speed>1</speed></fan></root>", null));
            Assert.Contains("Speed=2", Read("fan.ini"));
            Assert.Contains("LoadProfile Turbo (BRIVERIA)", Read("pf/ASUS/AI Suite III/DIP4/DIPAwayMode/DIPDLL/DIP4FanAction.log"));
            Assert.Contains("FanOSD.exe|-turbo|", Read("shell.log"));
        }

        [Fact]
        public void SlowDownAtTheLowestLevelChangesNothing()
        {
            // From Speed=0, a -1 request still exits 0, but the speed stays at 0, no profile loads
            // and nothing reaches the shell log.
            Assert.Equal(0, Request("<root><fan><speed>-1</speed></fan></root>", "0"));
            Assert.Contains("Speed=0", Read("fan.ini"));
            Assert.DoesNotContain("LoadProfile", Read("pf/ASUS/AI Suite III/DIP4/DIPAwayMode/DIPDLL/DIP4FanAction.log"));
            Assert.Equal("", Read("shell.log"));
        }

        [Fact]
        public void OtherSpeedsAndMalformedRequestsAreRefused()
        {
            // Speed 0 is refused with exit code 1, and an unclosed XML document with exit code 2.
            Assert.Equal(1, Request("<root><fan><speed>0</speed></fan></root>", "1"));
            Assert.Equal(2, Request("<root><fan>", "1"));
            // Only the last Request's folder is read here, so this checks the malformed request
            // alone.
            Assert.Equal("", Read("shell.log"));
        }
    }
}
