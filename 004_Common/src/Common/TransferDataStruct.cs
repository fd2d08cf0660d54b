/*
 * Declares value structs for moving settings between managed code and native byte blocks. RGB_STRU
 * entries fill LED_SETTING_STRU, and ModeStruct entries, built from KEY_REGIST_T, fill GetMouse.
 */
using System.Runtime.InteropServices;
namespace Common
{
    public struct MacroNameStruct
    {
        public int MacroID;
        public int PowerType;
        public string Name;
        public int Size;
    }
/// <summary>
/// 写入灯效数据结构体
/// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LED_SETTING_STRU
    {
        /// <summary>
        /// With Pack = 1 there is no padding: six bytes, then a two-byte ushort at offset 6, then 9
        /// × 3 colour bytes, for 35 bytes.
        /// </summary>
        public byte runMode;
        public byte breatherFrame;
        public byte colorFrame;
        public byte customerFrame;
        public byte colorBlackboard_index;
        public byte brightness;
        public ushort customer_define;
        /// <summary>
        /// The array must hold exactly nine entries when marshalled to native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst =9, ArraySubType = UnmanagedType.Struct)]
        public RGB_STRU[] colorBlackboard;
    }
    /// <summary>
    /// 表示的是rgb结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RGB_STRU
    {
        public byte red;
        public byte green;
        public byte blue;
    }

    /// <summary>
    /// 模式控件数据结构体
    /// </summary>
    public struct ModeStruct
    {
        /// <summary>
        /// Fixed 40-byte name buffer, marshalled inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public byte[] name;
        public GLOAB_SETTING gloab_setting;
        /// <summary>
        /// Ten five-byte entries, 50 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10, ArraySubType = UnmanagedType.Struct)]
        public KEY_REGIST_T[] key_function;
    }

    /// <summary>
    /// 键盘结构体
    /// </summary>
    public struct KEY_REGIST_T
    {
        public byte UserID;
        public byte Byte_1;
        public byte Byte_2;
        public byte Byte_3;
        public byte Byte_4;
    }

    /// <summary>
    /// 获取鼠标结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GetMouse
    {
        public byte gloab_setting_sign;
        public byte setMode;
        /// <summary>
        /// Three ModeStruct entries follow the two header bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray,SizeConst=3)]
        public ModeStruct[] myModeStruct;
    }
}
