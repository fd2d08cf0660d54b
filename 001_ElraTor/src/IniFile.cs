using System.Collections.Generic;
using System.Linq;
using IniParser;
using IniParser.Model;

namespace ElraTor
{
    /// <summary>
    /// An INI file read with IniParser; reading a missing or malformed file throws.
    /// </summary>
    class IniFile
    {
        private readonly IniData data;

        public IniFile(string path)
        {
            data = new FileIniDataParser().ReadFile(path);
        }

        /// <summary>
        /// The key's value, or null when the section or key is missing.
        /// </summary>
        public string GetValue(string section, string key)
        {
            return data.Sections[section]?[key];
        }

        public List<string> GetSections()
        {
            return data.Sections.Select(s => s.SectionName).ToList();
        }
    }
}
