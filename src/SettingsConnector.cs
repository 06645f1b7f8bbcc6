using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BrewerUI
{
    /// <summary>
    /// The property store, kept in memory and written back to its XML file. Paths are "A/B/C"
    /// strings; the file is a flat list of &lt;Property Path="…" Value="…" Locked="true"/&gt;.
    /// </summary>
    public class SettingsConnector
    {
        private readonly string file_;
        private readonly Dictionary<string, string> values_ = new Dictionary<string, string>();
        private readonly HashSet<string> locked_ = new HashSet<string>();
        private readonly Dictionary<string, Action> commands_ = new Dictionary<string, Action>();

        public SettingsConnector(string file)
        {
            file_ = file;
            if (!System.IO.File.Exists(file))
                return;

            foreach (XElement property in XDocument.Load(file).Root.Elements("Property"))
            {
                string path = (string)property.Attribute("Path");
                values_[path] = (string)property.Attribute("Value") ?? "";
                if ((bool?)property.Attribute("Locked") == true)
                    locked_.Add(path);
            }
        }

        public string getProperty(string path)
        {
            string value;
            return values_.TryGetValue(path, out value) ? value : "";
        }

        public string getProperty(string section, string key)
        {
            return getProperty(section + "/" + key);
        }

        public bool getPropertyAsBool(string path)
        {
            return new SettingsValue(getProperty(path)).asBool();
        }

        public int? getPropertyAsNumber(string section, string key)
        {
            int result;
            return int.TryParse(getProperty(section, key), out result) ? result : (int?)null;
        }

        public void setProperty(string path, string value)
        {
            values_[path] = value ?? "";
        }

        public void setProperty(string section, string key, string value)
        {
            setProperty(section + "/" + key, value);
        }

        public void setProperty(string section, string key, int value)
        {
            setProperty(section + "/" + key, value.ToString());
        }

        public bool isLocked(string path)
        {
            return locked_.Contains(path);
        }

        public void setLocked(string path)
        {
            locked_.Add(path);
        }

        /// <summary>
        /// The names one level below path, e.g. the profile ids below "Profiles".
        /// </summary>
        public IEnumerable<string> getChildren(string path)
        {
            string prefix = path + "/";
            return values_.Keys.Where(key => key.StartsWith(prefix))
                .Select(key => key.Substring(prefix.Length).Split('/')[0])
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Copies every property below source, with its lock, to the same place below target.
        /// Properties that only the target holds stay.
        /// </summary>
        public void copy(string source, string target)
        {
            string prefix = source + "/";
            foreach (string key in values_.Keys.Where(key => key.StartsWith(prefix)).ToList())
            {
                string destination = target + "/" + key.Substring(prefix.Length);
                values_[destination] = values_[key];
                if (locked_.Contains(key))
                    locked_.Add(destination);
            }
        }

        public void save()
        {
            new XDocument(new XElement("Settings", values_.Select(property => new XElement("Property",
                new XAttribute("Path", property.Key),
                new XAttribute("Value", property.Value),
                locked_.Contains(property.Key) ? new XAttribute("Locked", "true") : null)))).Save(file_);
        }

        /// <summary>
        /// Lets a running part offer a command that execute() runs, e.g. "stopdownload".
        /// </summary>
        internal void registerCommand(string command, Action action)
        {
            commands_[command] = action;
        }

        /// <summary>
        /// Runs a command that the host's side would run. An unknown command does nothing.
        /// </summary>
        public void execute(string command)
        {
            Action action;
            if (commands_.TryGetValue(command, out action))
                action();
        }
    }
}
