/*
 * Async contract that reads UserSettings, saves a profile passed as UserSettings, and logs out.
 */
using Dalberex.Common.Models;
using System.Threading.Tasks;

namespace Dalberex.Common.Managers.Abstractions.Interfaces
{
    public interface IUserSettingsManager
    {
        Task<UserSettings> GetSettings();
        Task UpdateProfile(UserSettings userSettings);
        Task Logout();
    }
}
