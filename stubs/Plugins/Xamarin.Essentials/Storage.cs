// Stand-in for Xamarin.Essentials: FileSystem folders under $SAFETYPRODUCT_DATA, Preferences and SecureStorage kept in JSON files there.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string Root => Environment.GetEnvironmentVariable("SAFETYPRODUCT_DATA") is { Length: > 0 } r ? r : Path.Combine(Path.GetTempPath(), "safetyproduct");
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Root, "appdata")).FullName;
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;
    }

    sealed class JsonStore
    {
        readonly string _name;
        public JsonStore(string name) { _name = name; }
        string FilePath => Path.Combine(FileSystem.AppDataDirectory, _name);

        public T Read<T>(Func<JObject, T> read)
        {
            lock (this) return read(Load());
        }

        public void Write(Action<JObject> change)
        {
            lock (this)
            {
                var o = Load();
                change(o);
                File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
            }
        }

        JObject Load() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
    }

    public static class Preferences
    {
        static readonly JsonStore Store = new JsonStore("preferences.json");

        public static void Remove(string key) => Store.Write(o => o.Remove(key));

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => DateTime.FromBinary(Get<long>(key, defaultValue.ToBinary()));

        public static void Set(string key, string value) => Set<string>(key, value);
        public static void Set(string key, DateTime value) => Set<long>(key, value.ToBinary());

        static T Get<T>(string key, T defaultValue) => Store.Read(o => o.TryGetValue(key, out var v) && v.Type != JTokenType.Null ? v.ToObject<T>() : defaultValue);

        static void Set<T>(string key, T value) => Store.Write(o =>
        {
            if (value == null) o.Remove(key);
            else o[key] = JToken.FromObject(value);
        });
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Entries go to an ordinary JSON file in the app-data folder, whereas Xamarin.Essentials
        /// keeps them in the platform keychain or keystore.
        /// </summary>
        static readonly JsonStore Store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Read(o => (string)o[key]));

        public static Task SetAsync(string key, string value)
        {
            // A null value is written as JSON null and reads back as null, whereas
            // Xamarin.Essentials throws ArgumentNullException for a null value.
            Store.Write(o => o[key] = value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var removed = false;
            Store.Write(o => removed = o.Remove(key));
            return removed;
        }
    }
}
