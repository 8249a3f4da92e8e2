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
        private UserSettings _userSettings;

        public UserSettingsManager(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public async Task<UserSettings> GetSettings()
        {
            if (_userSettings == null)
            {
                _userSettings = await _storageManager.GetItemAsync<UserSettings>(StorageKey).ConfigureAwait(false) ?? new UserSettings();
            }

            return _userSettings;
        }

        public async Task UpdateProfile(UserSettings userSettings)
        {
            _userSettings = userSettings ?? new UserSettings();
            await _storageManager.SetItemAsync(StorageKey, _userSettings).ConfigureAwait(false);
        }

        public async Task Logout()
        {
            var previous = await GetSettings().ConfigureAwait(false);
            _userSettings = new UserSettings { IsFirstTime = previous.IsFirstTime };
            await _storageManager.SetItemAsync(StorageKey, _userSettings).ConfigureAwait(false);
        }
    }
}
