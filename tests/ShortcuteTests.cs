/*
 * The Shortcute build is run in a fresh copy whose registry is a folder tree that
 * MONO_REGISTRY_PATH points at. A Setup.ini is written only when one is given, and the tests check
 * the text of the shortcut.lnk that results.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class ShortcuteTests
    {
        static string LinkWritten(string setupIni)
        {
            string dir = Run.CopyOf("007_IWshRuntimeLibrary/src/Shortcute/bin/Debug/net48");
            // This folder holds the registry key, and its values.xml supplies the install location
            // C:\Suite.
            string key = Path.Combine(dir, "reg/LocalMachine/software/wow6432node/briveria/armourydevice");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values><value name=\"Installation location\" type=\"string\">C:\\Suite</value></values>");
            if (setupIni != null)
                File.WriteAllText(Path.Combine(dir, "Setup.ini"), setupIni);
            // The program must exit with code 0 within 60 seconds.
            Assert.Equal(0, Run.Wait(dir, "Shortcute.exe", "", 60, "MONO_REGISTRY_PATH", Path.Combine(dir, "reg")));
            return File.ReadAllText(Path.Combine(dir, "shortcut.lnk"));
        }

        [Fact]
        public void ShortcutPointsAtTheDeviceHomePage()
        {
            // The device name must come from the [Device] section, not [Other], with the comment
            // line skipped and the spaces around the equals sign trimmed.
            string link = LinkWritten("; device\r\n[Other]\r\nName=No\r\n[Device]\r\nName = GX1\r\n");
            Assert.Contains("TargetPath=C:\\Suite\\View\\GX1\\HomePage.exe", link);
            // The trailing CRLF shows the line ends right after GX1.
            Assert.Contains("WorkingDirectory=C:\\Suite\\View\\GX1\r\n", link);
        }

        [Fact]
        public void WithoutSetupIniTheTargetFallsBackToView()
        {
            // With no device name the path keeps an empty segment, giving a doubled backslash.
            Assert.Contains("TargetPath=C:\\Suite\\View\\\\HomePage.exe", LinkWritten(null));
        }

        [Fact]
        public void WithoutTheInstallFolderNoShortcutIsWritten()
        {
            string dir = Run.CopyOf("007_IWshRuntimeLibrary/src/Shortcute/bin/Debug/net48");
            // With no registry key the program still exits with code 0 and writes no link.
            Assert.Equal(0, Run.Wait(dir, "Shortcute.exe", "", 60, "MONO_REGISTRY_PATH", Path.Combine(dir, "reg")));
            Assert.False(File.Exists(Path.Combine(dir, "shortcut.lnk")));
        }
    }
}
