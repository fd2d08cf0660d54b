/*
 * Plain data holders, each carrying a device's VID and PID with its own payload.
 */
namespace ArmourySwAgent
{
    class HorizontalScrollInfo
    {
        public int VID;
        public int PID;
        public int ID;
    }

    class KeyChangeInfo
    {
        public int VID;
        public int PID;
        public int COUNT;
        public int[] KEY;
    }
}
