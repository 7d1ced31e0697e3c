/*
 * Loads a key=value text file once, in the constructor, and answers every lookup from memory.
 * TryGetValue converts a value to the requested type with invariant culture, and GetValue returns
 * the raw text or null. GetSetting builds a new T and fills its public fields from keys named
 * TypeName.FieldName. Edits made to the file after construction are not seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace TellaDor.Configuration
{
    public class FileConfiguration : IConfiguration
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public FileConfiguration(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                int separator = trimmed.IndexOf('=');
                // Blank lines, lines starting with #, and lines without = are skipped, and each
                // line splits at its first =: "Speed = 3.5" stores Speed as 3.5, and a value may
                // contain further = signs.
                if (trimmed.Length == 0 || trimmed.StartsWith("#") || separator < 0)
                {
                    continue;
                }
                // A key repeated later in the file overwrites the earlier value, and key matching
                // is case-sensitive.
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
                // "true" becomes the bool true and "2.5" the float 2.5; text that does not parse,
                // such as "abc" for an int, returns false with value at its default.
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

        public T GetSetting<T>() where T : new()
        {
            T setting = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                string text;
                // A class CameraSetting with a field Offset reads the key "CameraSetting.Offset";
                // a missing key leaves the field as the constructor set it.
                if (!_values.TryGetValue(typeof(T).Name + "." + field.Name, out text))
                {
                    continue;
                }
                if (field.FieldType == typeof(Vector3))
                {
                    // Needs at least three comma-separated numbers: "1, 2.5, -3" gives (1, 2.5,
                    // -3), and any part after the third is ignored.
                    string[] parts = text.Split(',');
                    field.SetValue(setting, new Vector3(Parse(parts[0]), Parse(parts[1]), Parse(parts[2])));
                }
                else
                {
                    field.SetValue(setting, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            return setting;
        }

        private static float Parse(string text)
        {
            // Invariant culture makes "2.5" parse the same way under every machine locale.
            return float.Parse(text.Trim(), CultureInfo.InvariantCulture);
        }
    }
}
