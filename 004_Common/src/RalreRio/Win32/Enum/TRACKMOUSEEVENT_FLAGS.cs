using System;

namespace RalreRio.Win32.Enum
{
    /// <summary>
    /// Special mouse settings that must be passed to API calls as a bitmask:
    /// TrackMouseEvent
    /// </summary>
    internal enum TRACKMOUSEEVENT_FLAGS : uint
    {
        /// <summary>
        /// Bit flags combined with bitwise OR when passed to TrackMouseEvent.
        /// </summary>
        TME_HOVER = 0x00000001,

        TME_LEAVE = 0x00000002,

        TME_QUERY = 0x40000000,

        TME_CANCEL = 0x80000000,
    }
}
