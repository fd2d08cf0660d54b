using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Sequential layout keeps R, G, B in declared order as three 32-bit fields, so the struct
    /// marshals as 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RGB
    {
        public Int32 R;
        public Int32 G;
        public Int32 B;
    }
    public enum UIStyle
    {
        /// <summary>
        /// 蓝
        /// </summary>
        蓝,
        /// <summary>
        /// 红
        /// </summary>
        红
    }

    public enum TipType
    {
        /// <summary>
        /// 选中
        /// </summary>
        IsCheck,
        /// <summary>
        /// 未选中
        /// </summary>
        UnCheck
    }

}
