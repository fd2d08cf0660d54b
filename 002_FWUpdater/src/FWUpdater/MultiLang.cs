using System;
using System.Collections.Generic;
using System.IO;

namespace FWUpdater
{
    /// <summary>
    /// The installer's texts in other languages, read from MultiLang.txt beside the exe: one line
    /// a text, "culture name (lower case) TAB English text TAB translation".
    /// </summary>
    public class MultiLang
    {
        private static MultiLang m_instance = null;
        private readonly Dictionary<string, string> table = new Dictionary<string, string>();

        public static MultiLang getInstance()
        {
            if (m_instance == null)
                m_instance = new MultiLang();
            return m_instance;
        }

        private MultiLang()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MultiLang.txt");
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] cols = line.Split('\t');
                if (cols.Length == 3)
                    table[cols[0] + "\t" + cols[1]] = cols[2];
            }
        }

        /// <summary>
        /// The text in that culture, else the English text given.
        /// </summary>
        public string GetLanguageString(string cultureNameLower, string englishText)
        {
            string text;
            return table.TryGetValue(cultureNameLower + "\t" + englishText, out text) ? text : englishText;
        }
    }
}
