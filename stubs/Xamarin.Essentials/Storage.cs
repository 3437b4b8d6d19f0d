// Stand-in for Xamarin.Essentials: FileSystem, Preferences (a file in the data folder) and VersionTracking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The data folder.</summary>
        public static string AppDataDirectory => Android.App.Application.Context.FilesDir.AbsolutePath;

        /// <summary>The data folder's "cache" subfolder.</summary>
        public static string CacheDirectory => Android.App.Application.Context.CacheDir.AbsolutePath;
    }

    /// <summary>Key/value settings kept in "preferences.txt" in the data folder.</summary>
    public static class Preferences
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, string> _values;
        private static string _loadedPath;
        private static DateTime _loadedStamp;

        /// <summary>
        /// On Android, Essentials stores preferences in SharedPreferences, not in this file.
        /// </summary>
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.txt");

        public static bool ContainsKey(string key) => Read(key) != null;

        public static void Remove(string key)
        {
            Write(key, null);
        }

        public static void Clear()
        {
            lock (_lock)
            {
                Load().Clear();
                Save();
            }
        }

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var v) ? v : defaultValue;

        public static int Get(string key, int defaultValue) => int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static long Get(string key, long defaultValue) => long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static double Get(string key, double defaultValue) => double.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static float Get(string key, float defaultValue) => float.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        /// <summary>DateTime is kept as its ToBinary value, as Essentials does.</summary>
        public static DateTime Get(string key, DateTime defaultValue) => long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? DateTime.FromBinary(v) : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, float value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        private static string Read(string key)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>Sets a value (null removes it) and saves the file.</summary>
        private static void Write(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();

                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;

                Save();
            }
        }

        /// <summary>Reads the file again when the data folder or the file changed.</summary>
        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;

            if (_values != null && path == _loadedPath && stamp == _loadedStamp)
                return _values;

            _values = new Dictionary<string, string>();
            _loadedPath = path;
            _loadedStamp = stamp;

            if (stamp != DateTime.MinValue)
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split('\t');

                    if (parts.Length == 2)
                        _values[Unescape(parts[0])] = Unescape(parts[1]);
                }
            }

            return _values;
        }

        private static void Save()
        {
            File.WriteAllLines(_loadedPath, _values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
            _loadedStamp = File.GetLastWriteTimeUtc(_loadedPath);
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var result = new StringBuilder(s.Length);

            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    result.Append(s[i]);
            }

            return result.ToString();
        }
    }

    /// <summary>
    /// Launch history kept in the preferences. The first access in a process records the current
    /// version; IsFirstLaunchEver is true for the whole process that found no history.
    /// </summary>
    public static class VersionTracking
    {
        /// <summary>
        /// These keys live in the default preferences, so Preferences.Clear() also erases the
        /// launch history here. Essentials keeps them in a separate shared store.
        /// </summary>
        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";

        public static bool IsFirstLaunchEver => Current.IsFirstLaunchEver;

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;

        /// <summary>Starts tracking (records this launch, if not yet done in this process).</summary>
        public static void Track()
        {
            _ = Current;
        }

        private static State Current
        {
            get
            {
                var state = EssentialsHost.Versions;

                // Essentials records a launch once per process. Here, a change of data folder
                // starts a new record and works out IsFirstLaunchEver again.
                if (state == null || state.DataDir != FileSystem.AppDataDirectory)
                    EssentialsHost.Versions = state = new State();

                return state;
            }
        }

        internal sealed class State
        {
            public State()
            {
                DataDir = FileSystem.AppDataDirectory;
                IsFirstLaunchEver = !Preferences.ContainsKey(VersionsKey) || !Preferences.ContainsKey(BuildsKey);
                Add(VersionsKey, AppInfo.VersionString);
                Add(BuildsKey, AppInfo.BuildString);
            }

            public string DataDir { get; }

            public bool IsFirstLaunchEver { get; }

            private static void Add(string key, string value)
            {
                var trail = Preferences.Get(key, "").Split('|').Where(v => v.Length > 0).ToList();

                if (!trail.Contains(value))
                    trail.Add(value);

                Preferences.Set(key, string.Join("|", trail));
            }
        }
    }
}
