/*
 * Request shapes for listing a vehicle's ratings page by page and for a driver rating a vehicle
 * for a trip; the rate travels as a string.
 */
using Dalberex.Common.Models.Specs;

namespace Dalberex.Modules.Vehicle.Models.Rating
{
    public sealed class VehicleRatingCriteria
    {
        public string VehicleCode { get; set; }

        public Pagination Pagination { get; set; }
    }

    public sealed class DriverRateVehicle
    {
        public string VehicleCode { get; set; }

        public string TripCode { get; set; }

        public string Rate { get; set; }

        public string Review { get; set; }

    }
}
