using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TellaDor.Configuration
{
    /// <summary>The settings file: one "key=value" a line; blank lines and lines starting with # are skipped.</summary>
    public class FileConfiguration : IConfiguration
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public FileConfiguration(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                int separator = trimmed.IndexOf('=');
                if (trimmed.Length == 0 || trimmed.StartsWith("#") || separator < 0)
                {
                    continue;
                }
                _values[trimmed.Substring(0, separator).Trim()] = trimmed.Substring(separator + 1).Trim();
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            string text;
            if (!_values.TryGetValue(key, out text))
            {
                return false;
            }
            try
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public string GetValue(string key)
        {
            string text;
            return _values.TryGetValue(key, out text) ? text : null;
        }
    }
}
