/*
 * Mirrors the native tooltip custom-draw notification layout.
 */
using System;
using System.Runtime.InteropServices;

namespace RalreRio.Win32.Struct
{
    [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Ansi )]
    internal struct NMTTCUSTOMDRAW
    {
        /// <summary>
        /// The common custom-draw block comes first.
        /// </summary>
        internal NMCUSTOMDRAW nmcd;
        internal UInt32 uDrawFlags;
    }
}
