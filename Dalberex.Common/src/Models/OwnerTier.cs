/*
 * Describes an owner's reward tier as read from JSON: its category, name, required trips, award,
 * minimum trip days and cancellation limit. A shared Empty instance has category None and every
 * numeric field at zero. ToString turns the category into a localized label.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Resources;
using Newtonsoft.Json;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Provides the <see cref="Dalberex.Common.Models.OwnerTier"/>
    /// </summary>
    public sealed class OwnerTier
    {
        #region Static
        /// <summary>
        /// The field is readonly, but its properties have setters. A change made through this
        /// instance is therefore seen everywhere Empty is read.
        /// </summary>
        public static readonly OwnerTier Empty = new()
        {
            TierCategory = TierCategory.None,
            RequiredTrips = 0,
            Award = 0,
            MinimumTripDays = 0,
            MaximumCancelledTrips = 0
        };
        #endregion Static

        #region Properties
        [JsonProperty("tier_category")]
        public TierCategory TierCategory { get; set; } = TierCategory.None;

        [JsonProperty("category_name")]
        public string? CategoryName { get; set; }

        [JsonProperty("required_trips")]
        public int RequiredTrips { get; set; }

        [JsonProperty("award")]
        public double Award { get; set; }

        [JsonProperty("minimum_trip_days")]
        public int MinimumTripDays { get; set; }

        [JsonProperty("maximum_cancelled_trips")]
        public int MaximumCancelledTrips { get; set; }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Maps the category to an AppResource label. CategoryName is not used. Any value outside
        /// the five listed categories falls back to the same not-member label as None.
        /// </summary>
        public override string ToString()
            => TierCategory switch
            {
                TierCategory.None => AppResource.notMember,
                TierCategory.Bronze => AppResource.bronzeMember,
                TierCategory.Silver => AppResource.silverMember,
                TierCategory.Gold => AppResource.goldMember,
                TierCategory.Platinum => AppResource.platinumMember,
                _ => AppResource.notMember
            };
        #endregion Public Methods
    }
}
