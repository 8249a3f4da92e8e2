/*
 * Holds a vehicle's trip settings and its insurance record; each exposes a computed IsValid that
 * only reads the values already set, with no loading or saving here.
 */
using Dalberex.Common.Enums;
using Core.FE.XAM.Models;

namespace Dalberex.Common.Models.MyVehicle
{
    public class TripPreference
    {
        public string VehicleCode { get; set; }
        public double DailyRate { get; set; }
        public double MaintenanceDailyFees { get; set; }
        public double TotalDailyRate { get; set; }
        public double? ProposedDailyRate { get; set; }
        public double MinTripDays { get; set; }
        public int? LimitRentalDays { get; set; }
        public int? MaxTripDays { get; set; }
        public double AdvanceNoticeInDays { get; set; }
        public string BlockedStartTime { get; set; }
        public string BlockedEndTime { get; set; }
        public bool WeeklyDiscount { get; set; }
        public bool FortnightlyDiscount { get; set; }
        public bool MonthlyDiscount { get; set; }

        /// <summary>
        /// Both ends must be non-blank, so a start time without an end, or a value of only spaces,
        /// counts as unset.
        /// </summary>
        public bool IsBlockedTimesSet => !string.IsNullOrWhiteSpace(BlockedStartTime) && !string.IsNullOrWhiteSpace(BlockedEndTime);

        /// <summary>
        /// Fails when either value is zero or negative; no other field takes part.
        /// </summary>
        public bool IsValid => DailyRate > 0 && MinTripDays > 0;
    }

    public class Insurance
    {
        public string ProviderName { get; set; }
        public string ExpiryDate { get; set; }
        public string ImageCode { get; set; }
        public Image Image { get; set; }
        public InsuranceVerification VerificationStatus { get; set; }

        /// <summary>
        /// The image code comes from ImageCode, or from the attached Image only when ImageCode is
        /// null, so an empty but non-null ImageCode fails without consulting Image.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(ProviderName) && !string.IsNullOrWhiteSpace(ExpiryDate)
            && !string.IsNullOrWhiteSpace(ImageCode ?? Image?.ImageCode);
    }
}
