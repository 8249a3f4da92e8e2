/*
 * Wraps one BasicSearchCriteria in a sealed object with value equality. Every equality route (both
 * Equals overloads, the == and != operators, the explicit IEquatable member) first handles null
 * and same-reference cases, then calls IsEqual, which compares only the wrapped criteria;
 * GetHashCode and Clone work from that same member.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public sealed class VehicleSearchCriteria : IEquatable<VehicleSearchCriteria>, ICloneable
    {
        public BasicSearchCriteria BasicSearchCriteria { get; set; }


        /// <summary>
        /// Starts with a new, non-null BasicSearchCriteria, though the setter can later assign
        /// null.
        /// </summary>
        public VehicleSearchCriteria()
        {
            this.BasicSearchCriteria = new BasicSearchCriteria();
        }

        private bool IsEqual([NotNull] VehicleSearchCriteria vehicleSearchCriteria)
        {
            // Uses BasicSearchCriteria's own != operator, so equality here rests entirely on how
            // that type compares.
            if (this.BasicSearchCriteria != vehicleSearchCriteria.BasicSearchCriteria)
            {
                return false;
            }
            return true;
        }

        #region public methods

        public bool Equals(VehicleSearchCriteria vehicleSearchCriteria)
        {
            if (vehicleSearchCriteria is null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, vehicleSearchCriteria))
            {
                return true;
            }

            return IsEqual(vehicleSearchCriteria);
        }

        #endregion
        public override bool Equals(Object value)
        {
            // Check for null values and compare run-time types.
            if (value == null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, value))
            {
                return true;
            }

            // Because this class is sealed, this rejects any value that is not a
            // VehicleSearchCriteria, which makes the cast below valid.
            if (value.GetType() != GetType())
            {
                return false;
            }

            return IsEqual((VehicleSearchCriteria)value);
        }

        public override int GetHashCode()
        {

            unchecked
            {

                // Uses FNV-style constants; unchecked lets the multiply wrap on overflow instead
                // of throwing, and a null BasicSearchCriteria adds 0.
                int hash = (int)2166136261;

                hash = (hash * 16777619) ^ (BasicSearchCriteria?.GetHashCode() ?? 0);

                return hash;

            }
        }

        public static bool operator ==(
        VehicleSearchCriteria vehicleSearchCriteriaLeft,
        VehicleSearchCriteria vehicleSearchCriteriaRight
            )
        {
            // Also true when both sides are null, so after this, one null side means unequal.
            if (ReferenceEquals(vehicleSearchCriteriaLeft, vehicleSearchCriteriaRight))
            {
                return true;
            }

            if (vehicleSearchCriteriaLeft is null || vehicleSearchCriteriaRight is null)
            {
                return false;
            }

            return vehicleSearchCriteriaLeft.IsEqual(vehicleSearchCriteriaRight);
        }

        public static bool operator !=(
            VehicleSearchCriteria vehicleSearchCriteriaLeft,
            VehicleSearchCriteria vehicleSearchCriteriaRight
            )
        {
            return !(vehicleSearchCriteriaLeft == vehicleSearchCriteriaRight);
        }

        public object Clone()
        {
            // If the source property is null, the initializer replaces the constructor's new
            // instance with null, so the clone keeps null too.
            return new VehicleSearchCriteria() { BasicSearchCriteria = (BasicSearchCriteria)this.BasicSearchCriteria?.Clone() };
        }

        bool IEquatable<VehicleSearchCriteria>.Equals(VehicleSearchCriteria vehicleSearchCriteria)
        {
            return Equals(vehicleSearchCriteria);
        }
    }
}
