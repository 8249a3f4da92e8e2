/*
 * Car sort options, implicitly numbered 0 to 7 in declaration order, so inserting a member
 * renumbers every member after it. The Descriptions add spaces for MostBookings and MostViewed.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum SortCarsBy
    {
        [Description("None")]
        None,
        [Description("Recent")]
        Recent,
        [Description("Affordable")]
        Affordable,
        [Description("Premium")]
        Premium,
        [Description("Most Bookings")]
        MostBookings,
        [Description("Most Viewed")]
        MostViewed,
        [Description("Featured")]
        Featured,
        [Description("Nearest")]
        Nearest
    }
}
