/*
 * Result shapes from Azure Maps search: points, viewports, addresses, fuzzy-search results and
 * reverse-geocode results. ReverseAddressItem.ToAddress turns a reverse result into an
 * AddressDetail by copying the address fields and parsing the position text.
 */
using System.Collections.Generic;
using Dalberex.Common.Models.Address;

namespace Dalberex.Common.Models.Location
{
    public class AzurePoint
    {
        /// <summary>
        /// These are non-nullable doubles, so a missing coordinate in the JSON becomes 0.
        /// </summary>
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    public class AzureViewport
    {
        public AzurePoint TopLeftPoint { get; set; }
        public AzurePoint BtmRightPoint { get; set; }
    }

    public class AzureAddress
    {
        public string StreetNumber { get; set; }
        public string StreetName { get; set; }
        public string Municipality { get; set; }
        public string MunicipalitySubdivision { get; set; }
        public string CountrySubdivision { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string CountryCodeISO3 { get; set; }
        public string FreeformAddress { get; set; }
    }

    public class FuzzyResults
    {
        public List<FuzzyResult> Results { get; set; }
    }

    public class FuzzyResult
    {
        public AzureAddress Address { get; set; }
        public AzurePoint Position { get; set; }
        public AzureViewport Viewport { get; set; }
    }

    public class ReverseAddress
    {
        public List<ReverseAddressItem> Addresses { get; set; }
    }

    public class ReverseAddressItem
    {
        public AzureAddress Address { get; set; }
        /// <summary>
        /// Here the position is "lat,lon" text, unlike FuzzyResult, where it is an AzurePoint
        /// object.
        /// </summary>
        public string Position { get; set; }

        public AddressDetail ToAddress()
        {
            // Example: "30.0444,31.2357" becomes (30.0444, 31.2357), and spaces around either
            // number are allowed by NumberStyles.Float. Invariant culture means a comma is never
            // read as a decimal separator. Text that is missing, splits into other than two parts,
            // or fails to parse gives a null Position, while the address fields are still copied.
            var coordinates = Position?.Split(',');
            return new AddressDetail
            {
                Detail = Address?.FreeformAddress,
                StreetName = Address?.StreetName,
                Municipality = Address?.Municipality,
                MunicipalitySubdivision = Address?.MunicipalitySubdivision,
                CountrySubdivision = Address?.CountrySubdivision,
                Country = Address?.Country,
                CountryCode = Address?.CountryCode,
                CountryCodeIso3 = Address?.CountryCodeISO3,
                Position = coordinates?.Length == 2
                    && double.TryParse(coordinates[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat)
                    && double.TryParse(coordinates[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lon)
                    ? new Dalberex.Common.Models.Address.Position(lat, lon)
                    : null
            };
        }
    }
}
