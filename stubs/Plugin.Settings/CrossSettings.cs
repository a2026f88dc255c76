// Stand-in for the Xam.Plugins.Settings package, which the package registry does not serve: the
// settings store the app calls, with its values kept in memory.
using System.Collections.Generic;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();

        class MemorySettings : ISettings
        {
            /// <summary>
            /// Values last only as long as the process and start empty on every run, unlike the
            /// plugin, which stores them in the platform's preferences so that they survive a
            /// restart.
            /// </summary>
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

            public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);

            public bool AddOrUpdateValue(string key, bool value) => Set(key, value);

            public bool AddOrUpdateValue(string key, string value) => Set(key, value);

            T Get<T>(string key, T defaultValue)
            {
                lock (values)
                    return values.TryGetValue(key, out var value) ? (T)value : defaultValue;
            }

            // Reports whether the stored value changed.
            bool Set(string key, object value)
            {
                lock (values)
                {
                    var changed = !values.TryGetValue(key, out var old) || !Equals(old, value);
                    values[key] = value;
                    return changed;
                }
            }
        }
    }
}
