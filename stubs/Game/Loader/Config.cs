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
            Description = description ?? "";
        }
    }

    public abstract partial class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; internal set; }
        public ConfigDefinition Definition { get; internal set; }
        public ConfigDescription Description { get; internal set; }
        public abstract Type SettingType { get; }
        public object DefaultValue { get; internal set; }
        public abstract object BoxedValue { get; set; }
        public string GetSerializedValue() => ConfigFile.Write(BoxedValue);
    }

    public sealed partial class ConfigEntry<T> : ConfigEntryBase
    {
        internal T value;

        /// <summary>The setting's value; setting a new one saves the file.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
            }
        }

        public override Type SettingType => typeof(T);
        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    /// <summary>A .cfg file: values read from it win over the defaults when a setting is bound.</summary>
    public partial class ConfigFile
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> entries = new Dictionary<(string, string), ConfigEntryBase>();
        private readonly Dictionary<(string, string), string> orphans = new Dictionary<(string, string), string>();
        private readonly BepInPlugin owner;
        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
        {
            ConfigFilePath = configPath;
            owner = ownerMetadata;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (var raw in File.ReadAllLines(configPath))
                {
                    var line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                    else if (!line.StartsWith("#") && eq > 0) orphans[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                }
            }
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (entries.TryGetValue((section, key), out var old)) return (ConfigEntry<T>)old;
            var entry = new ConfigEntry<T>
            {
                ConfigFile = this, Definition = new ConfigDefinition(section, key), Description = new ConfigDescription(description),
                DefaultValue = defaultValue, value = defaultValue
            };
            if (orphans.TryGetValue((section, key), out var text))
            {
                entry.value = (T)Read(text, typeof(T));
                orphans.Remove((section, key));
            }
            entries[(section, key)] = entry;
            if (SaveOnConfigSet) Save();
            return entry;
        }

        /// <summary>Writes every bound setting (and unknown ones read from the file), sections and keys in order.</summary>
        public void Save()
        {
            var text = new StringBuilder();
            if (owner != null) text.Append($"## Settings file was created by plugin {owner.Name} v{owner.Version}\n## Plugin GUID: {owner.GUID}\n\n");
            var all = entries.Select(e => (e.Key, e.Value, (string)null)).Concat(orphans.Select(o => (o.Key, (ConfigEntryBase)null, o.Value)));
            foreach (var section in all.GroupBy(a => a.Item1.Item1).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append($"[{section.Key}]\n\n");
                foreach (var (key, entry, value) in section.OrderBy(a => a.Item1.Item2, StringComparer.Ordinal))
                {
                    if (entry != null)
                    {
                        if (entry.Description.Description != "") text.Append("## " + entry.Description.Description.Replace("\n", "\n## ") + "\n");
                        text.Append($"# Setting type: {entry.SettingType.Name}\n# Default value: {Write(entry.DefaultValue)}\n");
                    }
                    text.Append($"{key.Item2} = {value ?? entry.GetSerializedValue()}\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        internal static string Write(object v)
        {
            switch (v)
            {
                case bool b: return b ? "true" : "false";
                case string s: return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }

        internal static object Read(string text, Type t)
        {
            if (t == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(text);
            if (t.IsEnum) return Enum.Parse(t, text, true);
            if (t != typeof(string)) return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            var s = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    c = text[++i];
                    c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                }
                s.Append(c);
            }
            return s.ToString();
        }
    }

    /// <summary>A main key with modifier keys, saved as "Main + Mod1 + Mod2".</summary>
    public partial struct KeyboardShortcut
    {
        private readonly KeyCode[] keys;
        public static readonly KeyboardShortcut Empty = new KeyboardShortcut(KeyCode.None);

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            keys = new[] { mainKey }.Concat(modifiers).ToArray();
        }

        public KeyCode MainKey => keys == null ? KeyCode.None : keys[0];
        public IEnumerable<KeyCode> Modifiers => keys == null ? Enumerable.Empty<KeyCode>() : keys.Skip(1);
        public override string ToString() => MainKey == KeyCode.None ? "" : string.Join(" + ", keys);

        public static KeyboardShortcut Deserialize(string text)
        {
            var k = text.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => (KeyCode)Enum.Parse(typeof(KeyCode), x)).ToArray();
            return k.Length == 0 ? Empty : new KeyboardShortcut(k[0], k.Skip(1).ToArray());
        }
    }
}
