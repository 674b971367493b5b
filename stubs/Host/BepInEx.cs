// Stand-in for BepInEx 5: the plugin base class, plugin attributes, paths, config files and log sources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        /// <summary>
        /// Version is kept here as the raw string, while BepInEx 5 parses it into a System.Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }

        /// <summary>
        /// Only the GUID is taken here, while BepInEx 5's attribute can also carry dependency flags
        /// or a minimum version.
        /// </summary>
        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public string ProcessName { get; }

        public BepInProcess(string ProcessName)
        {
            this.ProcessName = ProcessName;
        }
    }

    public static class Paths
    {
        // Where the loader keeps the config files, one <GUID>.cfg per plugin.
        public static string ConfigPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        // Path of the plugin's assembly file.
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private PluginInfo info;
        private ManualLogSource logger;
        private ConfigFile config;

        public PluginInfo Info
        {
            get
            {
                // A class without a BepInPlugin attribute still gets an Info with null Metadata
                // here, and Logger and Config fall back to type names, while BepInEx 5 refuses to
                // create such a plugin.
                if (info == null)
                {
                    var meta = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
                    info = new PluginInfo { Metadata = meta, Location = GetType().Assembly.Location };
                }
                return info;
            }
        }

        protected ManualLogSource Logger
        {
            get { return logger ?? (logger = new ManualLogSource(Info.Metadata != null ? Info.Metadata.Name : GetType().Name)); }
        }

        protected ConfigFile Config
        {
            get
            {
                if (config == null)
                {
                    string guid = Info.Metadata != null ? Info.Metadata.GUID : GetType().FullName;
                    config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg"), true);
                }
                return config;
            }
        }
    }
}

namespace BepInEx.Configuration
{
    // A .cfg text file: "[Section]" headers, "# description" comments and "Key = value" lines. Values
    // are kept in the invariant culture; every change is written to the file at once.
    public class ConfigFile
    {
        private readonly Dictionary<string, ConfigEntryBase> entries = new Dictionary<string, ConfigEntryBase>();
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        private readonly List<string> order = new List<string>();

        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            Reload();
            if (saveOnInit && !File.Exists(configPath)) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            string id = section + "\n" + key;
            ConfigEntryBase known;
            if (entries.TryGetValue(id, out known)) return (ConfigEntry<T>)known;
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            string text;
            if (stored.TryGetValue(id, out text))
            {
                // A stored value that won't parse is dropped silently here and the default is
                // kept, while BepInEx 5 also keeps the default but logs a warning.
                try { entry.SetSilently((T)Parse(text, typeof(T))); }
                catch (Exception) { }
            }
            entries[id] = entry;
            if (!order.Contains(id)) order.Add(id);
            Save();
            return entry;
        }

        public void Reload()
        {
            stored.Clear();
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string id = section + "\n" + line.Substring(0, eq).Trim();
                stored[id] = line.Substring(eq + 1).Trim();
                if (!order.Contains(id)) order.Add(id);
            }
        }

        // Writes every bound entry and every value read from the file that no one bound yet, by section.
        public void Save()
        {
            var sections = new List<string>();
            foreach (string id in order)
            {
                string section = id.Substring(0, id.IndexOf('\n'));
                if (!sections.Contains(section)) sections.Add(section);
            }
            sections.Sort(StringComparer.Ordinal);
            var sb = new StringBuilder();
            foreach (string section in sections)
            {
                sb.Append('[').Append(section).Append("]\n");
                foreach (string id in order)
                {
                    if (id.Substring(0, id.IndexOf('\n')) != section) continue;
                    string key = id.Substring(id.IndexOf('\n') + 1);
                    ConfigEntryBase entry;
                    sb.Append('\n');
                    if (entries.TryGetValue(id, out entry))
                    {
                        if (!string.IsNullOrEmpty(entry.Description))
                            foreach (string d in entry.Description.Split('\n')) sb.Append("# ").Append(d.TrimEnd('\r')).Append('\n');
                        sb.Append("# Default value: ").Append(Format(entry.DefaultValue)).Append('\n');
                        sb.Append(key).Append(" = ").Append(Format(entry.BoxedValue)).Append('\n');
                    }
                    else sb.Append(key).Append(" = ").Append(stored[id]).Append('\n');
                }
                sb.Append('\n');
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        internal static string Format(object value)
        {
            if (value is bool b) return b ? "true" : "false";
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value != null ? value.ToString() : "";
        }

        internal static object Parse(string text, Type type)
        {
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; }
        public string Key { get; }
        public string Description { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; }

        protected ConfigEntryBase(string section, string key, object defaultValue, string description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
            : base(section, key, defaultValue, description)
        {
            this.file = file;
            value = defaultValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                // Every set saves here, even when the value is unchanged, and no event is raised,
                // while BepInEx 5 skips equal values and raises SettingChanged.
                this.value = value;
                file.Save();
            }
        }

        public override object BoxedValue
        {
            get { return value; }
        }

        internal void SetSilently(T v)
        {
            value = v;
        }
    }
}

namespace BepInEx.Logging
{
    // Writes "[Level  :Source] text" lines to the console and raises Logged with each line.
    public class ManualLogSource
    {
        public static event Action<string> Logged;

        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogInfo(object data) { Write("Info", data); }

        public void LogWarning(object data) { Write("Warning", data); }

        public void LogError(object data) { Write("Error", data); }

        private void Write(string level, object data)
        {
            string line = "[" + level.PadRight(7) + ":" + SourceName + "] " + data;
            Console.Out.WriteLine(line);
            var handler = Logged;
            if (handler != null) handler(line);
        }
    }
}
