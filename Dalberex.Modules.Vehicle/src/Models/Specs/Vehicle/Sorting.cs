/*
 * Sort choice for vehicle searches, compared and hashed by sort field and direction, so cloned or
 * rebuilt instances count as equal.
 */
using System;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    public sealed class Sorting : IEquatable<Sorting>, ICloneable
    {
        public VehicleSortBy SortBy { get; set; }

        public Direction Direction { get; set; }

        /// <summary>
        /// Defaults to nearest first, ascending.
        /// </summary>
        public Sorting()
        {
            SortBy = VehicleSortBy.Nearest;
            Direction = Direction.Asc;
        }

        public Sorting(VehicleSortBy sortBy, Direction direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }

        /// <summary>
        /// Casts the integer without a range check and defaults to descending, unlike the
        /// parameterless constructor; Sorting(3) gives (VehicleSortBy)3 with Desc.
        /// </summary>
        public Sorting(int sortBy, Direction direction = Direction.Desc) : this((VehicleSortBy)sortBy, direction)
        {
        }

        public object Clone() => new Sorting(SortBy, Direction);

        public bool Equals(Sorting other) => other is { } && SortBy == other.SortBy && Direction == other.Direction;

        public override bool Equals(object obj) => obj is Sorting other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(SortBy, Direction);

        /// <summary>
        /// Null-safe: two nulls are equal, and exactly one null is not.
        /// </summary>
        public static bool operator ==(Sorting left, Sorting right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(Sorting left, Sorting right) => !(left == right);
    }
}
