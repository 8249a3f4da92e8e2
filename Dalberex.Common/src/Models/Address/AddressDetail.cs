/*
 * A flat address record with naming, street, municipality and country fields, a Position and a
 * Viewport boundary. ReverseAddressItem.ToAddress fills it from a reverse lookup and leaves
 * PlaceId, Name, AddrDetail, City, both PoliticalAdministrative fields and Viewport unset.
 */
namespace Dalberex.Common.Models.Address
{
    public class AddressDetail
    {
        public string PlaceId { get; set; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public string AddrDetail { get; set; }
        public string StreetName { get; set; }
        public string City { get; set; }
        public string Municipality { get; set; }
        public string MunicipalitySubdivision { get; set; }
        public string CountrySubdivision { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string CountryCodeIso3 { get; set; }
        public string PoliticalAdministrative { get; set; }
        public string PoliticalAdministrative2 { get; set; }
        public Position Position { get; set; }
        public LocationBoundary Viewport { get; set; }
    }
}
