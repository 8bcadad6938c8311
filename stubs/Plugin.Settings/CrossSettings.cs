// Stand-in for Xam.Plugins.Settings' CrossSettings: the settings are kept as "key=value" lines in
// one small file in the user's application-data folder, so they survive a restart of the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    /// <summary>
    /// Gives the app its settings.
    /// </summary>
    public static class CrossSettings
    {
        static readonly ISettings current = new FileSettings();

        /// <summary>
        /// The settings of this app.
        /// </summary>
        public static ISettings Current
        {
            get { return current; }
        }

        class FileSettings : ISettings
        {
            static readonly object fileLock = new object();

            static string FilePath
            {
                get
                {
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
                        Environment.SpecialFolderOption.Create), "Plugin.Settings.txt");
                }
            }

            public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
            {
                string text;
                lock (fileLock)
                {
                    if (!Read().TryGetValue(key, out text))
                        return defaultValue;
                }
                // Values are saved as invariant-culture text and turned back into T with
                // Convert.ChangeType; the real plugin on Android keeps them typed in
                // SharedPreferences.
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                lock (fileLock)
                {
                    var values = Read();
                    string old;
                    if (values.TryGetValue(key, out old) && old == text)
                        return false;
                    values[key] = text;
                    var lines = new List<string>();
                    foreach (var pair in values)
                        lines.Add(pair.Key + "=" + pair.Value);
                    File.WriteAllLines(FilePath, lines);
                    return true;
                }
            }

            static Dictionary<string, string> Read()
            {
                var values = new Dictionary<string, string>();
                if (!File.Exists(FilePath))
                    return values;
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                        values[line.Substring(0, split)] = line.Substring(split + 1);
                }
                return values;
            }
        }
    }
}
