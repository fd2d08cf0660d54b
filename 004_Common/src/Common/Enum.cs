/*
 * Declares enumerations with implicit zero-based values: which input window is open, a two-member
 * device kind and a long ordered key list. None sets explicit numbers, so the position of a member
 * is its value.
 */
using System;

namespace Common
{
    /// <summary>
    /// 打开的键盘鼠标窗体类型
    /// </summary>
    public enum OpenType
    {
        /// <summary>
        /// 鼠标
        /// </summary>
        Mouse,
        /// <summary>
        /// 键盘
        /// </summary>
        KeyBoard,
        /// <summary>
        /// 无
        /// </summary>
        Open
    }

    /// <summary>
    /// 鼠标键盘枚举
    /// </summary>
    public enum HIDType
    {
        /// <summary>
        /// Mouse is 0 and Keyborad is 1; the misspelled name stays as it is.
        /// </summary>
        Mouse,
        Keyborad
    }
    /// <summary>
    /// 键盘索引
    /// </summary>
    public enum KeyIndex
    {
        /// <summary>
        /// Values run from 0 in declared order, so Q is 0, TAB is 1 and A is 2. Inserting or
        /// reordering members shifts every later value.
        /// </summary>
        Q, TAB, A, Escape, Z, JP3, Oemtilde, D1, W, Capital, S, K45, X, JP4, F1, D2, E, F3, D, F4, C, ROMA,
        F2, D3, R, T, F, G, V, B, D5, D4, U, Y, J, H, M, N, D6, D7, I, Oem6, K, F6, Oemcomma, JP2, Oemplus,
        D8, O, F7, L, RMB, OemPeriod, Apps, F8, D9, Add, K107, Enter, Up, PLAYPAUSE, Left, Home, End, NumPad9,
        NumPad6, NumPad3, Decimal, Multiply, Subtract, PageUp, Next, NumPad8, NumPad5, NumPad2, NumPad0,
        Divide, Right, Insert, Sleep, NumPad7, NumPad4, NumPad1, Space, NumLock, Down, Delete, Power, Wakeup,
        LShiftKey, RShiftKey, VolumeDown, VolumeUp, NextTrack, PrevTrack, Media, JP1, Back, Oem5, F11, Return,
        F12, F9, F10, P, OemOpenBrackets, Oem1, Oem7, K42, OemQuestion, OemMinus, D0, Scroll, B54, FN_KEY,
        /// <summary>
        /// Sleep1, Power1 and Wakeup1 are separate members from Sleep, Power and Wakeup, with their
        /// own values.
        /// </summary>
        LMenu, Mode, RMenu, Application1, PrintScreen, PAUSE, Power1, EUR, Sleep1, RControlKey, Wakeup1,
        LControlKey, F5, Mail, Windows, FORWARD, WWWSTOP, WWWBACK, WWWREFRESH, MUTE, WWWSEARCH, KC_L, MR,
        RightGUI, Mycompu, Stop, Calc, WebHome, KC_R
    }

   
}
