using System;
using System.Globalization;

namespace BrewerUI
{
    /// <summary>
    /// One stored value as read from the settings. A missing value reads as "", false or the
    /// enum's 0.
    /// </summary>
    public struct SettingsValue
    {
        private readonly string value_;

        public SettingsValue(string value)
        {
            value_ = value ?? "";
        }

        public string asString()
        {
            return value_ ?? "";
        }

        public bool asBool()
        {
            bool result;
            return bool.TryParse(asString(), out result) ? result : asString() == "1";
        }

        /// <summary>
        /// Reads the enum by its name or its number.
        /// </summary>
        public T asEnum<T>() where T : struct
        {
            T result;
            return Enum.TryParse(asString(), true, out result) ? result : default(T);
        }

        public static explicit operator bool(SettingsValue value)
        {
            return value.asBool();
        }

        public static explicit operator string(SettingsValue value)
        {
            return value.asString();
        }
    }

    /// <summary>
    /// One configuration in the store, such as "Profiles/&lt;id&gt;/Configuration" or
    /// "Job/Configuration".
    /// </summary>
    public class SettingsModel
    {
        private const string LockSuffix = "/.isLocked()";
        private readonly string path_;

        public SettingsModel(SettingsConnector connector, string path)
        {
            Connector = connector;
            path_ = path;
        }

        public SettingsConnector Connector { get; private set; }

        public SettingsValue GetProperty(string name)
        {
            return GetPropertyFullPath(path_ + "/" + name);
        }

        /// <summary>
        /// A path ending in "/.isLocked()" gives the lock flag of the property before it.
        /// </summary>
        public SettingsValue GetPropertyFullPath(string path)
        {
            if (path.EndsWith(LockSuffix))
                return new SettingsValue(Connector.isLocked(path.Substring(0, path.Length - LockSuffix.Length)).ToString());
            return new SettingsValue(Connector.getProperty(path));
        }

        /// <summary>
        /// Stores the value as text. A locked property keeps its value.
        /// </summary>
        public void SetProperty<T>(string name, T value)
        {
            string path = path_ + "/" + name;
            if (!Connector.isLocked(path))
                Connector.setProperty(path, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void SetPropertyLocked(string name)
        {
            Connector.setLocked(path_ + "/" + name);
        }
    }
}
