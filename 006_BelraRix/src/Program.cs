using System;
using System.Windows.Forms;

namespace BelraRix
{
    static class Program
    {
        /// <summary>
        /// Runs the plug-in server form; "-s" on the command line keeps it invisible.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new BelraRix());
        }
    }
}
