/*
 * Basic search filter with value semantics: it clones, compares and hashes by content, so a copy
 * equals its source until one of them is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public sealed class BasicSearchFilter : IEquatable<BasicSearchFilter>, ICloneable
    {
        public Price Price { get; set; }

        public int? Rating { get; set; }

        public List<string> MakeCodes { get; set; }

        public List<string> ModelCodes { get; set; }

        public TransmissionType? TransmissionType { get; set; }

        public bool? AlredorVerified { get; set; }

        public int? YearFrom { get; set; }

        public int? YearTo { get; set; }

        /// <summary>
        /// Clones Price and copies both code lists into new lists, so editing the clone's lists or
        /// price leaves this instance untouched.
        /// </summary>
        public object Clone() => new BasicSearchFilter
        {
            Price = (Price)Price?.Clone(),
            Rating = Rating,
            MakeCodes = MakeCodes?.ToList(),
            ModelCodes = ModelCodes?.ToList(),
            TransmissionType = TransmissionType,
            AlredorVerified = AlredorVerified,
            YearFrom = YearFrom,
            YearTo = YearTo
        };

        /// <summary>
        /// Price is compared through its null-safe ==. A null code list counts as empty, so null
        /// and an empty list are equal. The lists must also match in order, so [A, B] differs from
        /// [B, A].
        /// </summary>
        public bool Equals(BasicSearchFilter other) =>
            other is { }
            && Price == other.Price
            && Rating == other.Rating
            && TransmissionType == other.TransmissionType
            && AlredorVerified == other.AlredorVerified
            && YearFrom == other.YearFrom
            && YearTo == other.YearTo
            && (MakeCodes ?? new List<string>()).SequenceEqual(other.MakeCodes ?? new List<string>())
            && (ModelCodes ?? new List<string>()).SequenceEqual(other.ModelCodes ?? new List<string>());

        public override bool Equals(object obj) => obj is BasicSearchFilter other && Equals(other);

        /// <summary>
        /// Leaves out the code lists; filters that are equal under Equals still share a hash,
        /// because every hashed member is also compared.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Price, Rating, TransmissionType, AlredorVerified, YearFrom, YearTo);

        public static bool operator ==(BasicSearchFilter left, BasicSearchFilter right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(BasicSearchFilter left, BasicSearchFilter right) => !(left == right);
    }
}
