/*
 * A country record whose Cities list starts empty rather than null, so it can be enumerated or
 * added to at once.
 */
using System.Collections.Generic;

namespace Dalberex.Common.Models.Address
{
    public class Country
    {
        public string CountryCode { get; set; }
        public string Name { get; set; }
        public string CurrencyName { get; set; }
        public List<City> Cities { get; set; } = new List<City>();
    }
}
