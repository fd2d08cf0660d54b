/*
 * Mirrors the native tooltip hit-test layout: window, point and tool information.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRio.Win32.Struct
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct TT_HITTESTINFO
    {
        internal IntPtr hwnd;
        /// <summary>
        /// The point is tested against the window's tools.
        /// </summary>
        internal POINT pt;
        internal TOOLINFO ti;
    }
}
