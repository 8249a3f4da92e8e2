namespace Dalberex.Common.Models
{
    public class City
    {
        public string CityCode { get; set; }
        public string Name { get; set; }
    }
}
