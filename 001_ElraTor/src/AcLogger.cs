using System.Runtime.InteropServices;

namespace ElraTor
{
    /// <summary>
    /// The program's log: each line goes to the debug output.
    /// </summary>
    class AcLogger
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern void OutputDebugStringA(string message);

        private static readonly AcLogger m_instance = new AcLogger();

        public static AcLogger getInstance()
        {
            return m_instance;
        }

        public void OutputLogStrA(string message)
        {
            OutputDebugStringA("[ElraTor] " + message);
        }
    }
}
