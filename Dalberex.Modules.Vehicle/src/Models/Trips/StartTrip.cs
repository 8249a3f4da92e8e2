/*
 * Data sent when a trip starts: fuel tank level, odometer reading, an all-accessories check, and
 * image codes for the dashboard and five sides of the vehicle.
 */
namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public class StartTrip
    {
        public string TripCode { get; set; }

        public int FuelTankLevel { get; set; }

        public int Odometer { get; set; }

        public bool AllAccessoriesAvailable { get; set; }

        public string DashboardImageCode { get; set; }

        public string VehicleFrontImageCode { get; set; }

        public string VehicleBackImageCode { get; set; }

        public string VehicleRightImageCode { get; set; }

        public string VehicleLeftImageCode { get; set; }

        public string VehicleRoofImageCode { get; set; }
    }
}
