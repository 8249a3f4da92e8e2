/*
 * Search location made of a GPS area, a current-location flag and an address text. The
 * constructors keep GpsArea non-null, a GpsAddressResponse can replace the area wholesale, and
 * equality looks only at the area and the flag.
 */
using System;
using Dalberex.Common.Services;
using Dalberex.Modules.Vehicle.Models.Address;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public sealed class LocationSearchCriteria : IEquatable<LocationSearchCriteria>, ICloneable
    {
        public GpsArea GpsArea { get; set; }

        public bool IsCurrentLocation { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Starts with a new GpsArea, so the area is non-null after construction.
        /// </summary>
        public LocationSearchCriteria()
        {
            GpsArea = new GpsArea();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so a null response still leaves an empty area.
        /// </summary>
        public LocationSearchCriteria(GpsAddressResponse response) : this()
        {
            SetGpsAreaFromGpsAddressResponse(response);
        }

        /// <summary>
        /// A null area is replaced with a new one; this constructor does not chain to the
        /// parameterless one, so it sets both members itself.
        /// </summary>
        public LocationSearchCriteria(GpsArea gpsArea, bool isCurrentLocation)
        {
            GpsArea = gpsArea ?? new GpsArea();
            IsCurrentLocation = isCurrentLocation;
        }

        /// <summary>
        /// Does nothing for a null response. Otherwise it builds a fresh area from the response's
        /// fields and discards the previous area entirely instead of merging into it.
        /// </summary>
        public void SetGpsAreaFromGpsAddressResponse(GpsAddressResponse response)
        {
            if (response == null)
            {
                return;
            }

            GpsArea = new GpsArea
            {
                Center = response.Center,
                LocationBoundary = response.LocationBoundary,
                CountrySubdivision = response.CountrySubdivision,
                MunicipalitySubdivision = response.MunicipalitySubdivision,
                AddressDetail = response.AddressDetail,
                FeatureName = response.FeatureName,
                Detail = response.Detail,
                CountryName = response.CountryName,
                CountryCode = response.CountryCode,
                CountryCodeIso3 = response.CountryCodeIso3,
                PoliticalAdministrative = response.PoliticalAdministrative,
                PoliticalAdministrative2 = response.PoliticalAdministrative2,
                City = response.City,
                AdminArea = response.AdminArea,
                SubAdminArea = response.SubAdminArea,
                Locality = response.Locality,
                SubLocality = response.SubLocality,
                Name = response.Name
            };
        }

        /// <summary>
        /// Clones the area through its own Clone and copies the address string.
        /// </summary>
        public object Clone() => new LocationSearchCriteria
        {
            GpsArea = (GpsArea)GpsArea?.Clone(),
            IsCurrentLocation = IsCurrentLocation,
            Address = Address
        };

        /// <summary>
        /// The address is not compared, so criteria that differ only in address text are equal;
        /// areas are compared with the == operator as GpsArea defines it.
        /// </summary>
        public bool Equals(LocationSearchCriteria other) =>
            other is { } && IsCurrentLocation == other.IsCurrentLocation && GpsArea == other.GpsArea;

        public override bool Equals(object obj) => obj is LocationSearchCriteria other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(GpsArea, IsCurrentLocation);

        public static bool operator ==(LocationSearchCriteria left, LocationSearchCriteria right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(LocationSearchCriteria left, LocationSearchCriteria right) => !(left == right);
    }
}
