using System;
using System.Runtime.InteropServices;
using RalreRio.Win32.Enum;

namespace RalreRio.Win32.Struct
{
    /// <summary>
    /// TrackMouseEvent structure:
    /// Contains tracking information.
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    internal struct TRACKMOUSEEVENT
    {
        /// <summary>
        /// Required structure size, in bytes.
        /// </summary>
        internal UInt32 cbSize;

        /// <summary>
        /// Flags.
        /// 
        /// The kind of tracking to do and the information to include when sending the message. 
        ///This parameter can be one or more of the following values.
        /// </summary>
        internal TRACKMOUSEEVENT_FLAGS dwFlags;

        /// <summary>
        /// The HWND of the window to track. This member must not be NULL.
        /// </summary>
        internal IntPtr hwndTrack;

        /// <summary>
        /// If the TME_HOVER flag is set, the HoverTime structure member is the hover time-out in milliseconds. 
        /// If TME_HOVER is set but HOVER_DEFAULT is passed as the HoverTime value, the hover time-out is set to the hover time-out value specified in the most recent call to TrackMouseEvent.
        /// </summary>
        internal UInt32 dwHoverTime;
    }
}
