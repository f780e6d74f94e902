// Stand-in for Unity's UnityEngine.PlayerPrefs: typed key/value pairs kept in
// Application.persistentDataPath/PlayerPrefs.txt (read on first use, written on every change), so a
// later start with the same folder reads the earlier one's save. One line a key: type, key, value
// separated by tabs, with \t \n \r \\ escaped.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, KeyValuePair<char, string>> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, KeyValuePair<char, string>>();
                s_LoadedFrom = path;
                if (File.Exists(path)) {
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8)) {
                        var parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                            s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                    }
                }
                return s_Values;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }
        /// <summary>
        /// Only string values can be read or written here, while Unity's PlayerPrefs also stores
        /// ints and floats through GetInt, SetInt, GetFloat and SetFloat.
        /// </summary>
        public static string GetString(string key, string defaultValue) { return Get(key, 's', defaultValue); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }

        public static void Save()
        {
            var values = Values;
            var text = new StringBuilder();
            foreach (var pair in values)
                text.Append(pair.Value.Key).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, text.ToString(), new UTF8Encoding(false));
        }

        // A key stored with another type reads as the default, as in Unity.
        static string Get(string key, char type, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.Key == type ? v.Value : defaultValue;
        }

        static void Set(string key, char type, string value)
        {
            Values[key] = new KeyValuePair<char, string>(type, value);
            // Each Set writes the whole file at once, while Unity keeps changes in memory until
            // Save or a normal quit.
            Save();
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                } else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
