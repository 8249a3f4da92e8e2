/*
 * Small shared helpers: a default date format constant, a readable area-and-city summary of an
 * address, and null-tolerant copy methods for GPS and trip preference objects.
 */
using System.Linq;
using Core.FE.XAM.Enums;

namespace Dalberex.Modules.Vehicle
{
    public static class UtilitiesHelperService
    {
        public const DateFormat DefaultDateFormat = DateFormat.Iso;
    }

    public static class AddressExtensions
    {
        /// <summary>
        /// Joins the non-blank area and city with a comma and space; e.g. area Downtown with a
        /// blank city gives Downtown, and a null address gives an empty string, since an extension
        /// receiver may be null.
        /// </summary>
        public static string GetAreaCitySummary(this Common.Models.Address.Address address) =>
            string.Join(", ", new[] { address?.AreaName, address?.CityName }.Where(part => !string.IsNullOrWhiteSpace(part)));
    }

    public static class CommonModelCloneExtensions
    {
        /// <summary>
        /// Returns a new Gps with the same coordinates, or null for null input, so edits to the
        /// copy leave the source unchanged.
        /// </summary>
        public static Common.Models.Address.Gps Clone(this Common.Models.Address.Gps gps) =>
            gps == null ? null : new Common.Models.Address.Gps { Latitude = gps.Latitude, Longitude = gps.Longitude };

        /// <summary>
        /// Copies the listed properties into a new instance, with null in giving null out; values
        /// are assigned as they are, and any property not listed keeps its default in the copy.
        /// </summary>
        public static Common.Models.MyVehicle.TripPreference Clone(this Common.Models.MyVehicle.TripPreference preference) =>
            preference == null ? null : new Common.Models.MyVehicle.TripPreference
            {
                VehicleCode = preference.VehicleCode,
                DailyRate = preference.DailyRate,
                TotalDailyRate = preference.TotalDailyRate,
                ProposedDailyRate = preference.ProposedDailyRate,
                MinTripDays = preference.MinTripDays,
                LimitRentalDays = preference.LimitRentalDays,
                MaxTripDays = preference.MaxTripDays,
                AdvanceNoticeInDays = preference.AdvanceNoticeInDays,
                BlockedStartTime = preference.BlockedStartTime,
                BlockedEndTime = preference.BlockedEndTime,
                WeeklyDiscount = preference.WeeklyDiscount,
                FortnightlyDiscount = preference.FortnightlyDiscount,
                MonthlyDiscount = preference.MonthlyDiscount
            };
    }
}
