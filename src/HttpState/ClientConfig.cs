/*
 * Keeps one XML settings file in memory: the constructor loads it once, GetConfig looks a key up
 * inside a named child of the root, and WriteConfig adds the section or entry when absent, sets
 * its value and saves the whole document back to the same path. Both go through FindEntry, which
 * returns null for a missing section or key, so reads fall back to the caller's default.
 */
using System.IO;
using System.Xml;

namespace HttpState
{
    /// <summary>
    /// Reads and writes the program's settings file: sections of &lt;add key=".." value=".."/&gt;
    /// under the root element.
    /// </summary>
    public class ClientConfig
    {
        private readonly string path;

        private readonly XmlDocument document = new XmlDocument();

        public ClientConfig(string path)
        {
            this.path = path;
            using (var stream = File.OpenRead(path))
            {
                document.Load(stream);
            }
        }

        public string GetConfig(string section, string key, string defaultValue)
        {
            var entry = FindEntry(document.DocumentElement[section], key);
            return entry == null ? defaultValue : entry.GetAttribute("value");
        }

        public bool WriteConfig(string section, string key, string value)
        {
            // DocumentElement[section] gives the first child element with that name, or null, in
            // which case an empty section is appended to the root.
            var sectionElement = document.DocumentElement[section] ?? (XmlElement) document.DocumentElement.AppendChild(document.CreateElement(section));
            var entry = FindEntry(sectionElement, key);
            if (entry == null)
            {
                entry = (XmlElement) sectionElement.AppendChild(document.CreateElement("add"));
                entry.SetAttribute("key", key);
            }
            entry.SetAttribute("value", value);
            // File.Create truncates the file, so every write saves the whole document again.
            using (var stream = File.Create(path))
            {
                document.Save(stream);
            }
            return true;
        }

        private static XmlElement FindEntry(XmlElement section, string key)
        {
            if (section == null)
            {
                return null;
            }
            foreach (XmlElement entry in section.GetElementsByTagName("add"))
            {
                if (entry.GetAttribute("key") == key)
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
