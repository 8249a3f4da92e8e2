/*
 * Holds paging, sorting, a current position and a nullable flag that starts false for browsing;
 * the constructor creates Pagination and Sorting so neither starts null.
 */
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public class BrowseCriteria
    {
        public Pagination Pagination { get; set; }
        public Sorting Sorting { get; set; }
        public bool? UberFriendly { get; set; } = false;
        public Position CurrentLocation { get; set; }
        public BrowseCriteria()
        {
            Pagination = new Pagination();
            Sorting = new Sorting();
        }
    }
}
