/*
 * Value type bundling ID, name, offset, thread and an untyped list.
 */
using System.Collections;
using System.Windows.Forms;

namespace MG400
{
    public struct MyMacros
    {
        public int ID;
        public string Name;
        public int OFFSet;
        public int Thread;
        /// <summary>
        /// Struct copies share this list.
        /// </summary>
        public ArrayList data;
    }
}
