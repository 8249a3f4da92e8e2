/*
 * Builds Segment analytics identity data from user settings. The id falls back to the configured
 * anonymous id when UserId is blank. The property map holds the user's id, name, email and phone,
 * each null when the settings object is null.
 */
using Dalberex.Common.Models;

namespace Dalberex.Common.Helpers
{
    public static class UserSessionHelper
    {
        public static string GetSanitizedUserSettingsSegmentId(this UserSettings userSettings) =>
            string.IsNullOrWhiteSpace(userSettings?.UserId) ? Settings.Settings.SegmentAnonymousId : userSettings.UserId;

        public static Segment.Model.Properties GetUserDataProperties(this UserSettings userSettings) => new Segment.Model.Properties
        {
            { "User Id", userSettings?.UserId },
            { "User Name", userSettings?.UserName },
            { "Email", userSettings?.Email },
            { "Mobile Phone Number", userSettings?.MobilePhoneNumber }
        };
    }
}
