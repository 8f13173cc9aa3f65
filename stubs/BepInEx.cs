// A plain stand-in for BepInEx, the mod loader, not BepInEx: a plug-in's attribute, its logger and its config file,
// and the chainloader's list of loaded plug-ins. Only what Odin's Favor, its example and its tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata;
        public BaseUnityPlugin Instance;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        /// <summary>
        /// Without a BepInPlugin attribute, metadata is null here and the next line throws
        /// NullReferenceException. BepInEx instead throws its own error naming the missing
        /// attribute.
        /// </summary>
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Metadata = metadata, Instance = this };
            Config = new ConfigFile(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg"));
            Logger = new ManualLogSource(metadata.Name);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();   // by GUID
    }
}

namespace BepInEx.Configuration
{
    // Entries are kept as "key = value" lines under a "[section]" line; "#" lines are comments.
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string Section, string Key), string> _values = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string Section, string Key), (object Entry, string Description)> _bound =
            new Dictionary<(string, string), (object, string)>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;

            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && equals > 0) _values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (_bound.TryGetValue((section, key), out (object Entry, string Description) bound)) return (ConfigEntry<T>)bound.Entry;

            T value = _values.TryGetValue((section, key), out string text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            ConfigEntry<T> entry = new ConfigEntry<T>(value);
            _bound[(section, key)] = (entry, description);
            _values[(section, key)] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            using StreamWriter writer = new StreamWriter(_path);
            foreach (IGrouping<string, KeyValuePair<(string Section, string Key), string>> section in _values.GroupBy(v => v.Key.Section))
            {
                writer.WriteLine($"[{section.Key}]");
                foreach (KeyValuePair<(string Section, string Key), string> value in section)
                {
                    writer.WriteLine();
                    if (_bound.TryGetValue(value.Key, out (object Entry, string Description) bound))
                        foreach (string line in bound.Description.Split('\n')) writer.WriteLine("## " + line);
                    writer.WriteLine($"{value.Key.Key} = {value.Value}");
                }
                writer.WriteLine();
            }
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Value is read-only in this stub. In BepInEx, ConfigEntry&lt;T&gt;.Value can also be set.
        /// </summary>
        public T Value { get; }

        public ConfigEntry(T value) => Value = value;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName) => _sourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        /// <summary>
        /// The stub writes straight to the console. In BepInEx, a log source hands each entry to
        /// the registered log listeners, which decide where it goes.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{_sourceName}] {data}");
    }
}
