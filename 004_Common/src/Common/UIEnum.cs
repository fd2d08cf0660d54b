/*
 * Declares UI state enumerations for buttons, controls and borders.
 */
namespace Common
{
    public enum SystemButtonState
    {
        Normal,
        HighLight,
        Down,
        DownLeave
    }
    /// <summary>
    /// Unlike the other enums, values start at 1, not 0: MouseEnter is 1 and Enable is 6.
    /// </summary>
    public enum State
    {
        MouseEnter = 0x01,
        MouseLeave = 0x02,
        MouseDown = 0x03,
        MouseUp = 0x04,
        Disable = 0x05,
        Enable = 0x06
    }
    /// <summary>
    /// Implicit values run from Normal = 0 to Disabled = 4.
    /// </summary>
    public enum QQControlState
    {
        Normal,
        Highlight,
        Down,
        Focus,
        Disabled
    }
    public enum MACBorderStyle
    {
        None,
        Dashed,
        Dotted,
        Inset,
        Outset,
        Solid,
        Adjust,
        Bump,
        Etched,
        Flat,
        Raised,
        RaisedInner,
        RaisedOuter,
        Sunken,
        SunkenInner,
        SunkenOuter
    }
}
