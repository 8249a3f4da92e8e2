/*
 * A city record with a code, a name and an Areas list that stays null until assigned.
 */
namespace Dalberex.Common.Models
{
    public class City
    {
        public string CityCode { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<Area> Areas { get; set; }
    }
}
