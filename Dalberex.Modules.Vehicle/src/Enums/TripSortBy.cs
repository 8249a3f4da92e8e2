/*
 * Trip sort fields numbered 0 to 7 in declaration order: dates first, then InsuranceRate,
 * TotalEarned and LateDays.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum TripSortBy
    {
        /// <summary>
        /// TripStartDate is 0 and so the default.
        /// </summary>
        [Description("TripStartDate")]
        TripStartDate,
        [Description("TripEndDate")]
        TripEndDate,
        [Description("ConfirmationDate")]
        ConfirmationDate,
        [Description("BookingStartDate")]
        BookingStartDate,
        [Description("BookingEndDate")]
        BookingEndDate,
        [Description("InsuranceRate")]
        InsuranceRate,
        [Description("TotalEarned")]
        TotalEarned,
        [Description("LateDays")]
        LateDays
    }
}
