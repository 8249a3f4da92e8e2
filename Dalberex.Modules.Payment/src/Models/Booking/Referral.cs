/*
 * Referral objects: a referred user's image, name, revenue and join date, plus reward settings per
 * vehicle category. Drivers have a discount with minimum and maximum durations, and owners a bonus
 * with a minimum number of days. The Current subclasses add no members; they only give current
 * configurations their own types.
 */
using System;

namespace Dalberex.Modules.Payment.Models.Booking
{
    public class Referral
    {
        public string UserImage { get; set; }
        public string ReferredUserName { get; set; }
        public decimal? ReferralRevenue { get; set; }
        public DateTime? JoinedDateDate { get; set; }
    }

    public class DriverReferralConfig
    {
        public decimal? DiscountValue { get; set; }
        public int? MinimumDuration { get; set; }
        public int? MaximumDuration { get; set; }
        public string VehicleCategoryCode { get; set; }
    }

    public class OwnerReferralConfig
    {
        public decimal? BonusValue { get; set; }
        public int? MinimumNumberOfDays { get; set; }
        public string VehicleCategoryCode { get; set; }
    }

    public class DriverCurrentReferralConfig : DriverReferralConfig
    {
    }

    public class OwnerCurrentReferralConfig : OwnerReferralConfig
    {
    }
}
