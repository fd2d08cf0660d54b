namespace Common
{
    /// <summary>
    /// A profile's advanced settings: DPI levels and their states, report rate, lift height,
    /// angle snapping, double-click speed and wheel lines.
    /// </summary>
    public class AdvancedSettingEntity
    {
        public int AngleSnapping;
        public int CurrentDPILevel;
        public int DPIOne;
        public int DPITwo;
        public int DPIThree;
        public int DPIFour;
        public int DPISnapSwich;
        public int DPILv1State;
        public int DPILv2State;
        public int DPILv3State;
        public int DPILv4State;
        public int DoubleClkSpeed;
        public int Height;
        public int ReportRate;
        public int WheelLines;
    }
}
