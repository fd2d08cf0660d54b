// Stand-in for the Windows Script Host shell object (COM, not on this machine): WshShell.CreateShortcut
// hands back a shortcut whose Save writes the link file as plain text, one "Name=value" line each
// for the target and the working directory.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            public WshShortcut(string fullName)
            {
                FullName = fullName;
            }

            public string FullName { get; private set; }
            public string WorkingDirectory { get; set; }
            public string TargetPath { get; set; }

            public void Save()
            {
                File.WriteAllText(FullName.Replace('\\', Path.DirectorySeparatorChar),
                    "TargetPath=" + TargetPath + "\r\nWorkingDirectory=" + WorkingDirectory + "\r\n");
            }
        }
    }
}
