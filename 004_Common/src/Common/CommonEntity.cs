namespace Common
{
    /// <summary>
    /// One mouse key's assignment in a profile: the function id and its four data values.
    /// </summary>
    public class CommonEntity
    {
        public int UsingID;
        public int UsingDataOne;
        public int UsingDataTwo;
        public int UsingDataThree;
        public int UsingDataFour;
        public int MouseIndex;
        public string MouseKeyName;
        public string ConfigName;
    }

    /// <summary>
    /// A key control's name and the function name it shows.
    /// </summary>
    public class ConfigEntity
    {
        public string MouseKeyName;
        public string ConfigName;
    }
}
