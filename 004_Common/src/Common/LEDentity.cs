/*
 * Holds a profile's light state as public fields with no logic of its own.
 */
namespace Common
{
    /// <summary>
    /// A profile's light settings.
    /// </summary>
    public class LEDentity
    {
        /// <summary>
        /// The values count from 0 in declaration order, so CircleCircle is 8.
        /// </summary>
        public enum LightMode { 彩色呼吸, 彩色循環, 表現, 全亮2FF, 關閉00, Off, Bright, Blink, CircleCircle }

        public LightMode Mode;
        public int BreatherFrame;
        public int ColorCycleFrame;
        public int customerFrame;
        public int ColorIndex;
        public int CustomizeColorIndex;
        public int LightBreather;
        public int ModeIndex;
        public byte[] ColorBuff;
    }
}
