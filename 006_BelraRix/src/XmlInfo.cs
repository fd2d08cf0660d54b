namespace BelraRix
{
    /// <summary>
    /// The command id, vid and pid that every command carries.
    /// </summary>
    public class XmlInfo
    {
        public int iCmdId;
        public int iVid;
        public int iPid;
    }
}
