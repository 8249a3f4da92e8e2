/*
 * Converts the add-vehicle TripPreferences into the TripPreference model, and returns null for a
 * null input.
 */
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Common.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class TripPreferenceExtensions
{
    public static TripPreference? ToVehicleTripPreference(this TripPreferences? addVehicleTripPreferences)
    {
        if (addVehicleTripPreferences is null)
            return null;

        // The ?? fallbacks give 0 for the daily rate, minimum trip days and advance notice days,
        // and false for the three discount flags. LimitRentalDays, MaxTripDays and the two blocked
        // times pass through as they are.
        return new TripPreference
        {
            DailyRate = addVehicleTripPreferences?.DailyRate ?? 0,
            MinTripDays = addVehicleTripPreferences?.MinTripDays ?? 0,
            LimitRentalDays = addVehicleTripPreferences?.LimitRentalDays,
            MaxTripDays = addVehicleTripPreferences?.MaxTripDays,
            WeeklyDiscount = addVehicleTripPreferences?.WeeklyDiscount ?? false,
            FortnightlyDiscount = addVehicleTripPreferences?.FortnightlyDiscount ?? false,
            MonthlyDiscount = addVehicleTripPreferences?.MonthlyDiscount ?? false,
            AdvanceNoticeInDays = addVehicleTripPreferences?.AdvanceNoticeInDays ?? 0,
            BlockedStartTime = addVehicleTripPreferences?.BlockedStartTime,
            BlockedEndTime = addVehicleTripPreferences?.BlockedEndTime
        };
    }
}
