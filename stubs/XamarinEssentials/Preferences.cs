// Stand-in for Xamarin.Essentials Preferences: the app's key/value settings, kept in the file
// preferences.txt in FileSystem.AppDataDirectory (one "key<TAB>value" line per entry, both
// escaped), so they outlive the process as a device's preferences do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every call works on the whole file under one lock: Get parses it afresh, Set reads it,
    /// changes one key and writes all entries back, and Clear empties it. Bools are stored as True
    /// or False text and parsed back.
    /// </summary>
    public static class Preferences
    {
        private static readonly object Sync = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (Sync)
            {
                string value;
                return Read().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static bool Get(string key, bool defaultValue)
        {
            lock (Sync)
            {
                string value;
                bool result;
                if (Read().TryGetValue(key, out value) && bool.TryParse(value, out result))
                    return result;

                return defaultValue;
            }
        }

        /// <summary>A null value removes the key.</summary>
        public static void Set(string key, string value)
        {
            lock (Sync)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Write(values);
            }
        }

        public static void Set(string key, bool value)
        {
            Set(key, value ? bool.TrueString : bool.FalseString);
        }

        public static void Clear()
        {
            lock (Sync)
            {
                Write(new Dictionary<string, string>());
            }
        }

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.txt");

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            var path = FilePath;
            if (!File.Exists(path))
                return values;

            foreach (var line in File.ReadAllLines(path))
            {
                var tab = line.IndexOf('\t');
                if (tab < 0)
                    continue;
                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
            }
            return values;
        }

        private static void Write(Dictionary<string, string> values)
        {
            File.WriteAllLines(FilePath, values.Select(x => Uri.EscapeDataString(x.Key) + "\t" + Uri.EscapeDataString(x.Value)));
        }
    }
}
