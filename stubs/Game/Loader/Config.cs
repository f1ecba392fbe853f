// Stand-in for BepInEx's configuration (BepInEx.Configuration): settings bound to a .cfg file in BepInEx's text format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    public partial class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }

    public partial class ConfigDescription
    {
        public string Description { get; }

        public ConfigDescription(string description)
        {
            Description = description;
        }
    }

    public abstract partial class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; internal set; }
        public ConfigDescription Description { get; internal set; }
        public Type SettingType { get; internal set; }
        public object DefaultValue { get; internal set; }
        internal abstract object BoxedValue { get; }
    }

    public sealed partial class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value here neither saves the file nor raises a change event. BepInEx's setter
        /// does both.
        /// </summary>
        public T Value { get; set; }
        internal override object BoxedValue => Value;
    }

    /// <summary>A .cfg file: values read from it win over the defaults.</summary>
    public partial class ConfigFile
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> entries = new Dictionary<(string, string), ConfigEntryBase>();
        private readonly Dictionary<(string, string), string> read = new Dictionary<(string, string), string>();
        private readonly string path;
        private readonly BepInPlugin owner;

        public ConfigFile(string configPath, BepInPlugin ownerMetadata)
        {
            (path, owner) = (configPath, ownerMetadata);
            string section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && eq > 0) read[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (entries.TryGetValue((section, key), out var old)) return (ConfigEntry<T>)old;
            var entry = new ConfigEntry<T>
            {
                Definition = new ConfigDefinition(section, key), Description = new ConfigDescription(description), SettingType = typeof(T), DefaultValue = defaultValue,
                Value = read.TryGetValue((section, key), out var text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue,
            };
            entries[(section, key)] = entry;
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder($"## Settings file was created by plugin {owner.Name} v{owner.Version}\n## Plugin GUID: {owner.GUID}\n\n");
            foreach (var section in entries.Values.GroupBy(e => e.Definition.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append($"[{section.Key}]\n\n");
                foreach (var e in section.OrderBy(e => e.Definition.Key, StringComparer.Ordinal))
                    text.Append($"## {e.Description.Description}\n# Setting type: {e.SettingType.Name}\n# Default value: {Write(e.DefaultValue)}\n{e.Definition.Key} = {Write(e.BoxedValue)}\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }

        private static string Write(object v) => v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public partial struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers { get; }

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            Modifiers = modifiers;
        }
    }
}
