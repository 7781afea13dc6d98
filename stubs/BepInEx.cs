// Stand-in of the host: a plain replacement for the parts of the BepInEx IL2CPP loader that the
// plug-in uses. ConfigFile is a small working replacement that reads and writes the .cfg file.
// It is not BepInEx.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped here, whereas the BepInEx attribute keeps GUID, Name and
        /// Version as properties for the loader to read.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    /// <summary>
    /// The loader's folders, under a root folder that the caller sets.
    /// </summary>
    public static class Paths
    {
        public static string GameRootPath { get; set; } = Directory.GetCurrentDirectory();
        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");
        public static string PluginPath => Path.Combine(GameRootPath, "BepInEx", "plugins");
    }
}

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        public abstract void Load();
    }
}

namespace BepInEx.IL2CPP.Utils
{
    /// <summary>
    /// Only here so that the plug-in's using of this namespace resolves; it calls nothing in it.
    /// </summary>
    public static class MonoBehaviourExtensions { }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        /// <summary>
        /// Writes straight to the console, whereas a BepInEx log source raises an event that its
        /// registered log listeners write out.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");

        public void LogInfo(object data) => Log("Info", data);
        public void LogDebug(object data) => Log("Debug", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
    }

    public static class Logger
    {
        public static ICollection<ManualLogSource> Sources { get; } = new List<ManualLogSource>();
    }
}

namespace BepInEx.Configuration
{
    public sealed record ConfigDefinition(string Section, string Key);

    public sealed record ConfigDescription(string Description);

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; init; }
        public ConfigDescription Description { get; init; }
        public abstract string GetSerializedValue();
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// A plain property here, so setting Value neither saves the file nor raises
        /// SettingChanged, as BepInEx does when SaveOnConfigSet is on.
        /// </summary>
        public T Value { get; set; }

        public override string GetSerializedValue()
        {
            string text = TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(Value);
            return Value is bool ? text.ToLowerInvariant() : text;
        }
    }

    /// <summary>
    /// Reads "[Section]", "## description" and "Key = value" lines; Bind gives the file's value, or
    /// the default, and writes the file with every entry and its description.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> m_entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly Dictionary<ConfigDefinition, string> m_fileValues = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
                Reload();
            else if (saveOnInit)
                Save();
        }

        public string ConfigFilePath { get; }

        private void Reload()
        {
            string section = "";
            foreach (string rawLine in File.ReadAllLines(ConfigFilePath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int split = line.IndexOf('=');
                if (line.StartsWith("#") || split < 0)
                    continue;
                m_fileValues[new ConfigDefinition(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(ConfigDefinition definition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (m_entries.TryGetValue(definition, out ConfigEntryBase bound))
                return (ConfigEntry<T>)bound;

            var entry = new ConfigEntry<T> { Definition = definition, Description = configDescription, Value = defaultValue };
            if (m_fileValues.TryGetValue(definition, out string text))
            {
                try
                {
                    entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                }
                catch (Exception)
                {
                    // A value that does not parse keeps the default, and is written over below.
                }
            }
            m_entries[definition] = entry;
            Save();
            return entry;
        }

        public bool TryGetEntry<T>(ConfigDefinition key, out ConfigEntry<T> entry)
        {
            m_entries.TryGetValue(key, out ConfigEntryBase found);
            entry = found as ConfigEntry<T>;
            return entry != null;
        }

        /// <summary>
        /// BepInEx also writes a header and "# Setting type" and "# Default value" lines for each
        /// entry, while this stub writes only the "##" description lines.
        /// </summary>
        public void Save()
        {
            var lines = new List<string>();
            var definitions = m_entries.Keys.Union(m_fileValues.Keys).OrderBy(d => d.Section, StringComparer.Ordinal);
            foreach (var section in definitions.GroupBy(d => d.Section))
            {
                lines.Add($"[{section.Key}]");
                foreach (ConfigDefinition definition in section)
                {
                    lines.Add("");
                    if (m_entries.TryGetValue(definition, out ConfigEntryBase entry))
                    {
                        foreach (string descriptionLine in (entry.Description?.Description ?? "").Split('\n'))
                            lines.Add("## " + descriptionLine);
                        lines.Add($"{definition.Key} = {entry.GetSerializedValue()}");
                    }
                    else
                    {
                        lines.Add($"{definition.Key} = {m_fileValues[definition]}");
                    }
                }
                lines.Add("");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }
}
