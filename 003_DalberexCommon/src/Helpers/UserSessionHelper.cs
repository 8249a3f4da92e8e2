using Dalberex.Common.Models;

namespace Dalberex.Common.Helpers
{
    public static class UserSessionHelper
    {
        public static string GetSanitizedUserSettingsSegmentId(this UserSettings userSettings) =>
            string.IsNullOrWhiteSpace(userSettings?.UserId) ? Settings.Settings.SegmentAnonymousId : userSettings.UserId;
    }
}
