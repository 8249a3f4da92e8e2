/*
 * String constants naming UI regions. Because of nameof, each value equals its own member name, so
 * renaming a member also changes its stored string.
 */
namespace Dalberex.Common.Routes
{
    public static class RegionNames
    {
        public const string SelectUserRolePopUpMainContentRegion = nameof(SelectUserRolePopUpMainContentRegion);
        public const string SearchLocationsPageMainContentRegion = nameof(SearchLocationsPageMainContentRegion);
        public const string CalendarPageMainContentRegion = nameof(CalendarPageMainContentRegion);
        public const string SearchLocationAndDatesPageMainContentRegion = nameof(SearchLocationAndDatesPageMainContentRegion);
    }
}
