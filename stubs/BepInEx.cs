// Stand-in for BepInEx: the plug-in base with its info, logger and config file, which is read and written for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Metadata = metadata, Location = GetType().Assembly.Location };
            Logger = new Logging.ManualLogSource(metadata.Name);
            Config = new Configuration.ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", metadata.GUID + ".cfg"), true);
        }

        public PluginInfo Info { get; }
        protected Logging.ManualLogSource Logger { get; }
        public Configuration.ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        /// <summary>
        /// Writes straight to the console here; BepInEx passes log events to its log listeners
        /// instead.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine("[Info   :" + sourceName + "] " + data);

        public void LogWarning(object data) => Console.WriteLine("[Warning:" + sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public class KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            Modifiers = modifiers;
        }

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers { get; }

        public override string ToString() => string.Join(" + ", new[] { MainKey }.Concat(Modifiers));

        internal static KeyboardShortcut Parse(string text)
        {
            KeyCode[] keys = text.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim())).ToArray();
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }

    public abstract class ConfigEntryBase
    {
        internal string section;
        internal string key;
        internal string description;
        internal object defaultValue;
        internal abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigFile file;
        T value;

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                // Every set rewrites the whole file and raises no change event; BepInEx saves only
                // while SaveOnConfigSet is on, and it raises SettingChanged.
                file.Save();
            }
        }

        internal override object BoxedValue => value;

        internal void Load(T loaded) => value = loaded;
    }

    // A .cfg file of [sections] holding "key = value" lines, each written under its description and default.
    public class ConfigFile
    {
        readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        /// <summary>
        /// saveOnInit is ignored here, so a missing file is first written when an entry is bound;
        /// BepInEx writes it at once when saveOnInit is true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    stored[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// Binding the same section and key twice adds a second entry here, while BepInEx returns
        /// the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { file = this, section = section, key = key, description = description, defaultValue = defaultValue };
            entries.Add(entry);
            if (stored.TryGetValue((section, key), out string text))
            {
                // A stored value that fails to parse throws out of Bind here; BepInEx keeps the
                // default value and logs a warning.
                entry.Load((T)Parse(typeof(T), text));
            }
            else
            {
                entry.Load(defaultValue);
                Save();
            }
            return entry;
        }

        static object Parse(Type type, string text)
        {
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static string Format(object value) => value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();

        // Bound entries with their descriptions; entries read but not bound keep their lines.
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            HashSet<(string, string)> bound = new HashSet<(string, string)>(entries.Select(e => (e.section, e.key)));
            foreach (string section in entries.Select(e => e.section).Concat(stored.Keys.Select(k => k.Item1)).Distinct())
            {
                text.AppendLine("[" + section + "]").AppendLine();
                foreach (ConfigEntryBase entry in entries.Where(e => e.section == section))
                {
                    text.AppendLine("## " + entry.description);
                    text.AppendLine("# Setting type: " + entry.defaultValue.GetType().Name);
                    text.AppendLine("# Default value: " + Format(entry.defaultValue));
                    text.AppendLine(entry.key + " = " + Format(entry.BoxedValue)).AppendLine();
                }
                foreach (KeyValuePair<(string, string), string> line in stored.Where(s => s.Key.Item1 == section && !bound.Contains(s.Key)))
                {
                    text.AppendLine(line.Key.Item2 + " = " + line.Value).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }
}
