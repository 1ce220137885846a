// Stand-in for Xam.Plugins.Settings (not served here): CrossSettings.Current keeps its values in
// one JSON file, in the folder named by EASYSLOTS_SETTINGS_DIR when set, else in the user's
// application data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("EASYSLOTS_SETTINGS_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasySlots"), "settings.json");

        static string loadedPath;
        static Dictionary<string, string> loaded;

        // Read again only when the folder changes, so a test that points it elsewhere sees its own
        // values, and a value read every frame costs no file I/O.
        static Dictionary<string, string> Load()
        {
            if (loadedPath != FilePath)
            {
                loadedPath = FilePath;
                loaded = File.Exists(loadedPath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedPath))
                    : new Dictionary<string, string>();
            }
            return loaded;
        }

        static string Get(string key) => Load().TryGetValue(key, out var value) ? value : null;

        static bool Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            return true;
        }

        /// <summary>
        /// In every overload fileName is ignored and all values share one file, unlike the plugin,
        /// which keeps a named file's values apart.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key) ?? defaultValue;
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Get(key) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key) is string s ? bool.Parse(s) : defaultValue;
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value.ToString());
    }
}
