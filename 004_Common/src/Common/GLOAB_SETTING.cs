/*
 * Pack = 1 lays out the fields in order with no padding bytes between them.
 */
using System.Runtime.InteropServices;
namespace Common
{
    /// <summary>
    /// 模式的全局设置结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GLOAB_SETTING
    {
        public byte dpiMask;
        public byte dpi_gear;
        /// <summary>
        /// Marshaled inline as exactly five DPI_CLASS elements, not as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.Struct)]
        public DPI_CLASS[] dpi_class;
        public byte report_rate;
        public byte optical_lift_cutoff;
        public byte optical_AngleSnap;
        public LED_SETTING_STRU ledSetting_stru;
    }
}
