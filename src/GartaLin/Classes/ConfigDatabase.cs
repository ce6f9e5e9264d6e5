using System;
using System.Collections.Generic;
using System.Globalization;

namespace GartaLin.Classes
{
    /// <summary>
    /// One section of the game config: key = value settings of a map object or a level.
    /// </summary>
    public class ConfigEntry
    {
        public readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        /// <summary>
        /// Reads "FOOD:2, MATERIALS:1"; a missing key gives no resources.
        /// </summary>
        public Resource[] GetResources(string key)
        {
            var resources = new List<Resource>();
            foreach (var part in GetString(key, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(':');
                resources.Add(new Resource((Resource.eType)Enum.Parse(typeof(Resource.eType), pair[0].Trim(), true), int.Parse(pair[1].Trim())));
            }
            return resources.ToArray();
        }
    }

    /// <summary>
    /// The game config, read once from StreamingAssets/config.txt: "[object.ID]" and "[level.N]"
    /// sections of key = value lines; '#' starts a comment.
    /// </summary>
    public class ConfigDatabase
    {
        private static ConfigDatabase instance;

        private readonly Dictionary<string, ConfigEntry> sections = new Dictionary<string, ConfigEntry>();

        public static ConfigDatabase GetProjectInstance()
        {
            if (instance == null)
            {
                instance = new ConfigDatabase();
                ConfigEntry section = null;
                foreach (var rawLine in BetterStreamingAssets.ReadAllLines("config.txt"))
                {
                    var line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("["))
                    {
                        section = new ConfigEntry();
                        instance.sections[line.Trim('[', ']')] = section;
                        continue;
                    }
                    int equals = line.IndexOf('=');
                    section.values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return instance;
        }

        /// <summary>
        /// An id without a section gets an empty entry, so every setting takes its default.
        /// </summary>
        public ConfigEntry GetMapObject(string id)
        {
            return GetSection("object." + id);
        }

        public ConfigEntry GetLevel(int level)
        {
            return GetSection("level." + level);
        }

        private ConfigEntry GetSection(string name)
        {
            ConfigEntry section;
            return sections.TryGetValue(name, out section) ? section : new ConfigEntry();
        }
    }
}
