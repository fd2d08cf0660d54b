namespace Common
{
    /// <summary>
    /// Order sets the underlying values, starting from Move at 0.
    /// </summary>
    public enum MouseOperate//鼠标操作方式
    {
        Move,
        Down,
        Up,
        Leave
    }
    /// <summary>
    /// 鼠标按下事件委托
    /// </summary>
    public delegate void MouseDownEventHandler();//声明一个新的MouseDown事件委托类型
}
