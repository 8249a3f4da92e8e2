// Stand-in for Xamarin.Essentials 1.8 (Preferences, SecureStorage, FileSystem): JSON files under the app-data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    internal sealed class JsonStore
    {
        private readonly string _fileName;
        private readonly object _gate = new object();

        public JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        private string FilePath => Path.Combine(DeviceHost.AppDataFolder, _fileName);

        public string Get(string key)
        {
            lock (_gate)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        public bool ContainsKey(string key)
        {
            lock (_gate)
            {
                return Load().ContainsKey(key);
            }
        }

        public void Set(string key, string value)
        {
            lock (_gate)
            {
                var values = Load();

                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                Save(values);
            }
        }

        public bool Remove(string key)
        {
            lock (_gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }

        public void Clear()
        {
            lock (_gate)
            {
                Save(new Dictionary<string, string>());
            }
        }

        private Dictionary<string, string> Load()
        {
            var path = FilePath;

            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(DeviceHost.AppDataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }

    /// <summary>
    /// Values go to preferences.json under DeviceHost.AppDataFolder instead of the platform's
    /// preference store, and each call reads or rewrites the whole file.
    /// </summary>
    public static class Preferences
    {
        private static readonly JsonStore _store = new JsonStore("preferences.json");

        public static bool ContainsKey(string key) => _store.ContainsKey(key);

        public static void Remove(string key) => _store.Remove(key);

        public static void Clear() => _store.Clear();

        public static string Get(string key, string defaultValue) => _store.Get(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, value => int.Parse(value, CultureInfo.InvariantCulture));

        public static long Get(string key, long defaultValue) => Read(key, defaultValue, value => long.Parse(value, CultureInfo.InvariantCulture));

        public static double Get(string key, double defaultValue) => Read(key, defaultValue, value => double.Parse(value, CultureInfo.InvariantCulture));

        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, value => DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value) => _store.Set(key, value);

        public static void Set(string key, bool value) => _store.Set(key, value.ToString());

        public static void Set(string key, int value) => _store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => _store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => _store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => _store.Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var value = _store.Get(key);
            return value == null ? defaultValue : parse(value);
        }
    }

    /// <summary>
    /// Values are kept unencrypted in securestorage.json under DeviceHost.AppDataFolder, where the
    /// real class uses the platform keychain or keystore.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly JsonStore _store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(_store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _store.Remove(key);

        public static void RemoveAll() => _store.Clear();
    }

    /// <summary>
    /// Both folders are created under DeviceHost.AppDataFolder on each access, not taken from the
    /// platform's app and cache directories.
    /// </summary>
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("files");

        public static string CacheDirectory => Folder("cache");

        private static string Folder(string name)
        {
            var path = Path.Combine(DeviceHost.AppDataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
