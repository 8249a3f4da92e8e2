/*
 * Plain data shapes for a vehicle's schedule, inspection, insurance, pricing and delivery
 * settings; the only logic is a few read-only validity checks computed from other properties.
 */
using System;
using System.Collections.Generic;
using Core.FE.XAM.Models;
using Dalberex.Common.Enums;

namespace Dalberex.Modules.Vehicle.Models.MyVehicle
{
    public class Schedule
    {
        public short ScheduleType { get; set; }

        public List<CustomSchedulePeriods> CustomSchedulePeriods { get; set; }
    }

    /// <summary>
    /// Same schedule payload with the code of the vehicle it targets added.
    /// </summary>
    public sealed class AddSchedule : Schedule
    {
        public string VehicleCode { get; set; }
    }

    public sealed class CustomSchedulePeriods
    {
        public string FromDate { get; set; }

        public string ToDate { get; set; }
    }

    public sealed class AutoCareInspection
    {
        public string VehicleCode { get; set; }

        public Image Image { get; set; }

        /// <summary>
        /// Null when no image is set, which in turn makes IsValid false.
        /// </summary>
        public string ImageCode => Image?.ImageCode;

        public DateTime? InspectionDate { get; set; }

        public VerificationStatus VerificationStatus { get; set; }

        /// <summary>
        /// Valid only when an image code is non-blank and an inspection date is present; either one
        /// missing fails the check.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(ImageCode) && InspectionDate.HasValue;
    }

    public class BaseInsurance
    {
        public string ProviderName { get; set; }

        public string ExpiryDate { get; set; }
    }

    public class RecommendedPrice
    {
        public double? MarketSalePrice { get; set; }

        public double MinDailyRate { get; set; }

        public double MaxDailyRate { get; set; }

        public double TotalAverageDailyRate { get; set; }

        public double? MinDailyRateWithBoost { get; set; }

        public double? MaxDailyRateWithBoost { get; set; }

        public double? AverageDailyRateWithBoost { get; set; }

        public double MaintenanceDailyFees { get; set; }
    }

    public sealed class PriceRange : RecommendedPrice
    {
        public double From { get; set; }

        public double To { get; set; }

        public double? FromWithBoost { get; set; }

        public double? ToWithBoost { get; set; }

        public double Preferences { get; set; }


        /// <summary>
        /// Requires a positive lower bound and an upper bound not below it: From 100 with To 100
        /// passes, while From 0, or From 200 with To 150, fails. The boost values are not checked.
        /// </summary>
        public bool IsValid => From > 0 && To >= From;
    }

    public sealed class DeliveryRange
    {
        public bool DeliveryEnabled { get; set; }

        public double? Range { get; set; }
    }
}
