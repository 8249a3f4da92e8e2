/*
 * Keeps one UserSettings object under a fixed storage key and never returns or stores null. Reads
 * fall back to a new object, and updates replace a null argument with a new object. Logout
 * overwrites the stored settings with a fresh object that keeps only IsFirstTime.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;

namespace Dalberex.Common.Managers
{
    public sealed class UserSettingsManager : IUserSettingsManager
    {
        private const string StorageKey = nameof(UserSettings);

        private readonly IStorageManager _storageManager;

        public UserSettingsManager(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public async Task<UserSettings> GetSettings()
        {
            return await _storageManager.GetItemAsync<UserSettings>(StorageKey).ConfigureAwait(false) ?? new UserSettings();
        }

        public async Task UpdateProfile(UserSettings userSettings)
        {
            await _storageManager.SetItemAsync(StorageKey, userSettings ?? new UserSettings()).ConfigureAwait(false);
        }

        public async Task Logout()
        {
            var previous = await GetSettings().ConfigureAwait(false);
            // Carrying IsFirstTime over keeps the first-run state across logout, while every other
            // field returns to its default.
            await _storageManager.SetItemAsync(StorageKey, new UserSettings { IsFirstTime = previous.IsFirstTime }).ConfigureAwait(false);
        }
    }
}
