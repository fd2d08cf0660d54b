namespace ArmourySwAgent
{
    /// <summary>
    /// A fan request: SPEED 1 steps the fan up, -1 steps it down.
    /// </summary>
    class FanInfo
    {
        public int SPEED;
    }
}
