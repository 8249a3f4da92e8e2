/*
 * Value types for price filtering, favourites and paged filter results; Price compares and hashes
 * by its two bounds, so a clone counts as equal to its source.
 */
using System;
using System.Collections.Generic;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    public sealed class Price : IEquatable<Price>, ICloneable
    {
        public int? From { get; set; }

        public int? To { get; set; }

        /// <summary>
        /// Both bounds are required and must be ordered: From 100 with To 100 is valid, while From
        /// 200 with To 100, or a missing bound, is not.
        /// </summary>
        public bool IsValid => From.HasValue && To.HasValue && From <= To;

        public object Clone() => new Price { From = From, To = To };

        public bool Equals(Price other) => other is { } && From == other.From && To == other.To;

        public override bool Equals(object obj) => obj is Price other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(From, To);

        /// <summary>
        /// Null-safe: two nulls are equal, and exactly one null is not.
        /// </summary>
        public static bool operator ==(Price left, Price right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(Price left, Price right) => !(left == right);
    }

    public sealed class Personalization
    {
        public bool? IsFavorite { get; set; }
    }

    public sealed class VehicleFilterResult
    {
        public List<Common.Models.Booking.VehicleSummary> Vehicles { get; set; }

        public int TotalCount { get; set; }

        public bool HasMoreToLoad { get; set; }
    }
}
