/*
 * Stores values as JSON text, in Xamarin.Essentials Preferences or, when secure is true, in
 * SecureStorage. Reads return default for a missing key, an empty value, or JSON that cannot be
 * deserialized into T.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Core.FE.XAM.Managers
{
    public sealed class StorageManager : IStorageManager
    {
        public async Task<T> GetItemAsync<T>(string key, bool secure = false)
        {
            // The two stores are separate, so a value must be read with the same secure flag it
            // was written with.
            string json = secure ? await SecureStorage.GetAsync(key) : Preferences.Get(key, null);
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        public async Task SetItemAsync<T>(string key, T value, bool secure = false)
        {
            string json = JsonConvert.SerializeObject(value);
            if (secure)
            {
                await SecureStorage.SetAsync(key, json);
            }
            else
            {
                Preferences.Set(key, json);
            }
        }

        public Task DeleteItemAsync(string key)
        {
            // Removes the key from both stores, so the caller need not know which flag was used to
            // write it.
            Preferences.Remove(key);
            SecureStorage.Remove(key);
            return Task.CompletedTask;
        }
    }
}
