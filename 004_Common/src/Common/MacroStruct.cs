using System.Collections;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// One macro: its id, name, recorded keys, whether it is applied and its run mode.
    /// </summary>
    public class MacroStruct
    {
        public int MacroID;
        public string MacroName;
        public ArrayList KeyList;
        public bool IsApply;
        public int Mode;
    }

    /// <summary>
    /// The macros read from the macro files.
    /// </summary>
    public static class MacroList
    {
        public static List<MacroStruct> MacroStructList = new List<MacroStruct>();
    }
}
