/*
 * Holds one address lookup answer as plain settable properties: a ResponseType, a center Position,
 * a LocationBoundary, and country, region, locality and name strings. It has no logic, so each
 * property keeps its default until assigned.
 */
using Dalberex.Common.Models.Address;

namespace Dalberex.Common.Services
{
    public sealed class GpsAddressResponse
    {
        public ResponseType ResponseType { get; set; }
        public Position Center { get; set; }
        public LocationBoundary LocationBoundary { get; set; }
        public string FeatureName { get; set; }
        public string Detail { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string CountryCodeIso3 { get; set; }
        public string CountrySubdivision { get; set; }
        public string PoliticalAdministrative { get; set; }
        public string City { get; set; }
        public string PoliticalAdministrative2 { get; set; }
        public string MunicipalitySubdivision { get; set; }
        public string AddressDetail { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string Name { get; set; }
    }
}
