// Stand-in for AMS.Profile.Ini, a commercial INI profile class that can't be had: the members
// the program calls, handing the reading and writing on to the ini-parser package.
using System.IO;
using IniParser;
using IniParser.Model;

namespace AMS.Profile
{
    public class Ini
    {
        private readonly FileIniDataParser _parser = new FileIniDataParser();

        public Ini(string path)
        {
            Name = path;
        }

        public string Name { get; private set; }

        private IniData Read()
        {
            return File.Exists(Name) ? _parser.ReadFile(Name) : new IniData();
        }

        public void SetValue(string section, string entry, object value)
        {
            IniData data = Read();
            data[section][entry] = value == null ? "" : value.ToString();
            _parser.WriteFile(Name, data);
        }

        public object GetValue(string section, string entry)
        {
            return HasEntry(section, entry) ? Read()[section][entry] : null;
        }

        public bool HasEntry(string section, string entry)
        {
            IniData data = Read();
            return data.Sections.ContainsSection(section) && data[section].ContainsKey(entry);
        }
    }
}
