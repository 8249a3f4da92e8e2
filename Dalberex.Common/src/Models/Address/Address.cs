/*
 * A stored address: detail text in three variants (Details, DetailsAr, DetailsEn), area, city and
 * country codes and names, and a Gps coordinate pair.
 */
namespace Dalberex.Common.Models.Address
{
    public class Address
    {
        public string Details { get; set; }
        public string DetailsAr { get; set; }
        public string DetailsEn { get; set; }
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        public string CityCode { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
        public Gps Gps { get; set; }
    }
}
