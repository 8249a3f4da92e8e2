/*
 * Plain data for a seasonal price span, with an optional price type and string start and end
 * dates.
 */
namespace Dalberex.Common.Models
{
    public class SeasonalPriceInfo
    {
        public int? PriceType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int ObjectsCount { get; set; }
        public string ObjectsType { get; set; }
    }
}
