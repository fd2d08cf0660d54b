/*
 * Declares a callback that reports a decimal value with its sender.
 */
using System;

namespace Common
{
    public delegate void ValueChangedHandler(Object sender, decimal value);//声明一个新的值改变委托类型
}
