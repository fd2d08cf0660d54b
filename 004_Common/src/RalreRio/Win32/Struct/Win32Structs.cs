/*
 * Sequential layout keeps the fields in declaration order, matching the C structs for interop.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRio.Win32.Struct
{
    /// <summary>
    /// The standard Win32 layouts that NMCUSTOMDRAW and TT_HITTESTINFO hold.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NMHDR
    {
        internal IntPtr hwndFrom;
        internal IntPtr idFrom;
        internal int code;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        internal int left;
        internal int top;
        internal int right;
        internal int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        internal int x;
        internal int y;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct TOOLINFO
    {
        /// <summary>
        /// Win32 expects cbSize to hold the struct's own size, Marshal.SizeOf of TOOLINFO.
        /// </summary>
        internal UInt32 cbSize;
        internal UInt32 uFlags;
        internal IntPtr hwnd;
        internal IntPtr uId;
        internal RECT rect;
        internal IntPtr hinst;
        /// <summary>
        /// As an IntPtr, the text's memory is allocated and freed by whoever fills the struct.
        /// </summary>
        internal IntPtr lpszText;
        internal IntPtr lParam;
    }
}
