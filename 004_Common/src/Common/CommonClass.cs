using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Common
{
    public static class CommonClass
    {
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Drags a borderless window with the left button: the press is handed to the window as a
        /// press on its caption.
        /// </summary>
        public static void ClickMove(MouseEventArgs e, IntPtr handle)
        {
            const int WM_NCLBUTTONDOWN = 0xA1;
            const int HTCAPTION = 2;
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }
    }
}
