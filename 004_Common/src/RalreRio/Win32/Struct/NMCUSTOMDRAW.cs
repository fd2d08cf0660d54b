using System;
using System.Runtime.InteropServices;

namespace RalreRio.Win32.Struct
{
    //Represents Comctl32.dll NMCUSTOMDRAW Structure
    //Contains information specific to an NM_CUSTOMDRAW notification.
    [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Ansi )]
    internal struct NMCUSTOMDRAW
    {
        /// <summary>
        /// Field order matches the native NMCUSTOMDRAW layout; reordering or resizing fields breaks
        /// marshalling of the notification.
        /// </summary>
        internal NMHDR hdr;
        internal UInt32 dwDrawStage;
        internal IntPtr hdc;
        internal RECT rc;
        /// <summary>
        /// IntPtr keeps this pointer-sized on both 32- and 64-bit processes.
        /// </summary>
        internal IntPtr dwItemSpec;
        internal UInt32 uItemState;
        internal IntPtr lItemlParam;
    }

}
