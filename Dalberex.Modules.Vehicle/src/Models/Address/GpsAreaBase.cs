/*
 * Holds the centre, boundary and subdivision strings shared by area types, with value equality,
 * hashing and copying over just these fields. Derived types build on the protected helper
 * EqualsInner and on the virtual Clone and Equals(GpsArea).
 */
using System;
using Core.FE.XAM.Utilities.Comparers;
using Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.Models.Address
{
    /// <summary>
    /// Implements IEquatable for the derived GpsArea type, not for itself, and GpsArea overrides
    /// that Equals to add its own fields.
    /// </summary>
    public class GpsAreaBase : IEquatable<GpsArea>, ICloneable
    {
        public Position Center { get; set; }
        public LocationBoundary LocationBoundary { get; set; }
        public string CountrySubdivision { get; set; }
        public string MunicipalitySubdivision { get; set; }
        public string AddressDetail { get; set; }

        /// <summary>
        /// Center and LocationBoundary are compared with their own == operators, while the three
        /// strings go through the shared string comparer. The argument must not be null.
        /// </summary>
        protected private bool EqualsInner(GpsAreaBase other)
        {
            return
                Center == other.Center &&
                LocationBoundary == other.LocationBoundary &&
                EmptyStringEqualityComparer.Instance.Equals(CountrySubdivision, other.CountrySubdivision) &&
                EmptyStringEqualityComparer.Instance.Equals(MunicipalitySubdivision, other.MunicipalitySubdivision) &&
                EmptyStringEqualityComparer.Instance.Equals(AddressDetail, other.AddressDetail);
        }

        public override bool Equals(object other)
        {
            // Because the runtime types must match exactly, a GpsAreaBase never equals a GpsArea
            // here, even when their shared fields match.
            return other != null && (this == other || other.GetType() == GetType() && EqualsInner((GpsAreaBase)other));
        }
        public override int GetHashCode()
        {
            // Uses the same comparer for strings as EqualsInner so equal objects produce equal
            // hashes.
            var hash = new System.HashCode();
            hash.Add(Center);
            hash.Add(LocationBoundary);
            hash.Add(CountrySubdivision, EmptyStringEqualityComparer.Instance);
            hash.Add(MunicipalitySubdivision, EmptyStringEqualityComparer.Instance);
            hash.Add(AddressDetail, EmptyStringEqualityComparer.Instance);
            return hash.ToHashCode();
        }

        /// <summary>
        /// The cast to object turns the first test into a reference check that covers both-null and
        /// same-object cases, and stops this operator from calling itself.
        /// </summary>
        public static bool operator ==(GpsAreaBase left, GpsAreaBase right) => left == (object)right || ((object)left is {} && (object)right is {} && left.EqualsInner(right));
        public static bool operator !=(GpsAreaBase left, GpsAreaBase right) => !(left == right);

        public virtual object Clone()
        {
            // Always creates a GpsAreaBase, so derived types must override this method to keep
            // their type and their extra fields in the copy.
            return new GpsAreaBase()
            {
                Center = Center?.Clone(),
                LocationBoundary = LocationBoundary?.Clone(),
                CountrySubdivision = (string)CountrySubdivision?.Clone(),
                MunicipalitySubdivision = (string)MunicipalitySubdivision?.Clone(),
                AddressDetail = (string)AddressDetail?.Clone()
            };
        }

        public virtual bool Equals(GpsArea other)
        {
            // Compares only the base fields; GpsArea overrides this to include its own.
            return other != null && (ReferenceEquals(this, other) || EqualsInner(other));
        }
    }
}
