/*
 * Holds a geographic area as a centre, a boundary and a set of address parts, and defines value
 * equality, hashing and deep copying over them. Equality and hashing each combine the base class's
 * check or hash with this class's own strings, all compared through one string comparer so that
 * objects that compare equal also hash alike. Clone builds a fresh instance field by field, so the
 * copy can be changed without touching the original's centre or boundary.
 */
using System.Linq;
using Core.FE.XAM.Utilities.Comparers;
using Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.Models.Address
{
    /// <summary>
    /// Any new property must be added to EqualsInner, GetHashCode and Clone, or it will be ignored
    /// by equality, hashing and copying.
    /// </summary>
    public sealed class GpsArea : GpsAreaBase
    {
        public string Name { get; set; }
        public string Detail { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string CountryCodeIso3 { get; set; }
        public string PoliticalAdministrative { get; set; }
        public string PoliticalAdministrative2 { get; set; }
        public string City { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }

        /// <summary>
        /// Picks the first part in this fixed order that is not null, empty or whitespace, and
        /// returns an empty string when none qualifies. For example, with SubAdminArea null,
        /// PoliticalAdministrative2 "  " and Locality "North", the result is "North".
        /// </summary>
        public string DetailsShown => new []{SubAdminArea, PoliticalAdministrative2, Locality, PoliticalAdministrative, City, CountrySubdivision, AdminArea}.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part)) ?? string.Empty;

        /// <summary>
        /// Starts with non-null centre and boundary objects, so new instances need no null checks
        /// on these two before use.
        /// </summary>
        public GpsArea()
        {
            Center = new Position();
            LocationBoundary = new LocationBoundary();
        }

        /// <summary>
        /// Callers must pass a non-null argument; the public Equals methods and the == operator
        /// check this before calling.
        /// </summary>
        private bool EqualsInner(GpsArea other)
        {
            return
                base.EqualsInner(other) &&
                EmptyStringEqualityComparer.Instance.Equals(Name, other.Name) &&
                EmptyStringEqualityComparer.Instance.Equals(Detail, other.Detail) &&
                EmptyStringEqualityComparer.Instance.Equals(PoliticalAdministrative, other.PoliticalAdministrative) &&
                EmptyStringEqualityComparer.Instance.Equals(PoliticalAdministrative2, other.PoliticalAdministrative2) &&
                EmptyStringEqualityComparer.Instance.Equals(CountryCode, other.CountryCode) &&
                EmptyStringEqualityComparer.Instance.Equals(CountryCodeIso3, other.CountryCodeIso3) &&
                EmptyStringEqualityComparer.Instance.Equals(AdminArea, other.AdminArea) &&
                EmptyStringEqualityComparer.Instance.Equals(FeatureName, other.FeatureName) &&
                EmptyStringEqualityComparer.Instance.Equals(Locality, other.Locality) &&
                EmptyStringEqualityComparer.Instance.Equals(CountryName, other.CountryName) &&
                EmptyStringEqualityComparer.Instance.Equals(City, other.City) &&
                EmptyStringEqualityComparer.Instance.Equals(SubLocality, other.SubLocality) &&
                EmptyStringEqualityComparer.Instance.Equals(SubAdminArea, other.SubAdminArea);
        }

        public override string ToString()
        {
            // Interpolation turns a null part into an empty string, so a missing
            // CountrySubdivision gives a result such as "Centro, " rather than throwing.
            return $"{MunicipalitySubdivision}, {CountrySubdivision}";
        }

        public override bool Equals(object other)
        {
            // Comparing against object makes this first test a reference check. The exact type
            // check then keeps a GpsArea from being equal to a plain GpsAreaBase.
            return other != null && (this == other || other.GetType() == GetType() && EqualsInner((GpsArea)other));
        }

        public override int GetHashCode()
        {
            // Every string is hashed with the same comparer EqualsInner uses, so if two objects
            // are equal their hashes match.
            var hash = new System.HashCode();
            hash.Add(base.GetHashCode());
            hash.Add(Name, EmptyStringEqualityComparer.Instance);
            hash.Add(Detail, EmptyStringEqualityComparer.Instance);
            hash.Add(PoliticalAdministrative, EmptyStringEqualityComparer.Instance);
            hash.Add(PoliticalAdministrative2, EmptyStringEqualityComparer.Instance);
            hash.Add(CountryCode, EmptyStringEqualityComparer.Instance);
            hash.Add(CountryCodeIso3, EmptyStringEqualityComparer.Instance);
            hash.Add(AdminArea, EmptyStringEqualityComparer.Instance);
            hash.Add(FeatureName, EmptyStringEqualityComparer.Instance);
            hash.Add(Locality, EmptyStringEqualityComparer.Instance);
            hash.Add(CountryName, EmptyStringEqualityComparer.Instance);
            hash.Add(City, EmptyStringEqualityComparer.Instance);
            hash.Add(SubLocality, EmptyStringEqualityComparer.Instance);
            hash.Add(SubAdminArea, EmptyStringEqualityComparer.Instance);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Casting right to object makes the first test a reference comparison, which covers the
        /// cases where both sides are null or the same object, and avoids calling this operator
        /// again. When only one side is null the result is false.
        /// </summary>
        public static bool operator ==(GpsArea left, GpsArea right) => left == (object)right || ((object)left is { } && (object)right is { } && left.EqualsInner(right));
        public static bool operator !=(GpsArea left, GpsArea right) => !(left == right);

        public override object Clone()
        {
            // Each property is copied by hand, and Center and LocationBoundary are cloned with
            // their own Clone, so the new object does not share those instances with the original.
            return new GpsArea()
            {
                Center = Center?.Clone(),
                LocationBoundary = LocationBoundary?.Clone(),
                CountrySubdivision = (string)CountrySubdivision?.Clone(),
                MunicipalitySubdivision = (string)MunicipalitySubdivision?.Clone(),
                AddressDetail = (string)AddressDetail?.Clone(),

                Name = (string)Name?.Clone(),
                Detail = (string)Detail?.Clone(),
                PoliticalAdministrative = (string)PoliticalAdministrative?.Clone(),
                PoliticalAdministrative2 = (string)PoliticalAdministrative2?.Clone(),
                CountryCode = (string)CountryCode?.Clone(),
                CountryCodeIso3 = (string)CountryCodeIso3?.Clone(),
                AdminArea = (string)AdminArea?.Clone(),
                FeatureName = (string)FeatureName?.Clone(),
                Locality = (string)Locality?.Clone(),
                CountryName = (string)CountryName?.Clone(),
                City = (string)City?.Clone(),
                SubLocality = (string)SubLocality?.Clone(),
                SubAdminArea = (string)SubAdminArea?.Clone()
            };
        }
        public override bool Equals(GpsArea other)
        {
            // Overrides the base version, which compares only the base fields, so code calling
            // IEquatable<GpsArea>.Equals also compares this class's strings.
            return other != null && (ReferenceEquals(this, other) || EqualsInner(other));
        }
    }
}
