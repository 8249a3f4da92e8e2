/*
 * Holds an optional start and end date with value equality over both dates and a member-wise copy.
 * Two instances are equal when both dates match, including when both are unset, and the hash code
 * agrees with that comparison.
 */
using System;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    public sealed class BookingDate : IEquatable<BookingDate>, ICloneable
    {
        private bool EqualsInner(BookingDate other)
        {
            // Nullable comparison: two null dates count as equal, but a null date and a set date
            // do not.
            return StartDate == other.StartDate
                   && EndDate == other.EndDate;
        }

        public override string ToString()
        {
            return $"{nameof(StartDate)} = {StartDate}, {nameof(EndDate)} = {EndDate}";
        }
        
        public DateTime? StartDate { get; set; }
        
        public DateTime? EndDate { get; set; }
        
        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return other != null && (ReferenceEquals(this, other) ||
                                     (other.GetType() == GetType()) && EqualsInner((BookingDate) other));
        }
        
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes exactly the two fields EqualsInner compares, so instances that compare equal
            // also hash alike.
            var hashCode = new HashCode();
            hashCode.Add(StartDate);
            hashCode.Add(EndDate);
            return hashCode.ToHashCode();
        }
        
        public static bool operator ==(BookingDate left, BookingDate right)
        {
            // Two null operands are equal. If exactly one operand is null the result is false, and
            // EqualsInner is never reached with a null argument.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left.EqualsInner(right));
        }
        
        public static bool operator !=(BookingDate left, BookingDate right)
        {
            return !(left == right);
        }

        public object Clone()
        {
            return new BookingDate
            {
                StartDate = StartDate,
                EndDate = EndDate
            };
        }

        /// <summary>
        /// A null argument gives false.
        /// </summary>
        public bool Equals(BookingDate other)
        {
            return !ReferenceEquals(other, null) && (ReferenceEquals(this, other) || EqualsInner(other));
        }
    }
}
