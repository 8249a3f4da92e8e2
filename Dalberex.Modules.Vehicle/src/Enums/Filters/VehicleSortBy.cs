/*
 * Vehicle sort orders with explicit values 0 to 8; Defaults.VehicleSort uses Nearest, value 5.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums.Filters
{
    public enum VehicleSortBy
    {
        [Description("RecentlyAdded")]
        PricesLowToHigh = 0,
        [Description("RecentlyAdded")]
        RecentlyAdded = 1,
        [Description("Featured")]
        Featured = 2,
        [Description("MostViewed")]
        MostViewed = 3,
        /// <summary>
        /// Price (4) sits beside the two direction-specific price orders at 0 and 8.
        /// </summary>
        [Description("Price")]
        Price = 4,
        [Description("Nearest")]
        Nearest = 5,
        [Description("Rating")]
        Rating = 6,
        [Description("TripsCount")]
        TripsCount = 7,
        [Description("PricesHighToLow")]
        PricesHighToLow = 8
    }   
}
