/*
 * Partial update payload for a vehicle. The bool fields are nullable, so an unset value stays
 * distinct from false.
 */
namespace Dalberex.Modules.Vehicle.Models.EditVehicle
{
    public sealed class EditVehicle
    {
        public string VehicleCode { get; set; }

        public string Description { get; set; }

        public bool? IsSmokingAllowed { get; set; }

        public bool? IsDelivery { get; set; }

        public Common.Models.Address.Address Address { get; set; }

        public EditVehicle()
        {
        }

        /// <summary>
        /// Builds the payload from an AddVehicle, and a null vehicle leaves every field null. The
        /// address is copied into a new common Address only when present. CountrySubdivision,
        /// MunicipalitySubdivision and GpsArea are not carried over, and Gps is assigned directly.
        /// </summary>
        public EditVehicle(AddVehicle.AddVehicle vehicle)
        {
            VehicleCode = vehicle?.VehicleCode;
            Description = vehicle?.Description;
            IsSmokingAllowed = vehicle?.IsSmokingAllowed;
            IsDelivery = vehicle?.IsDelivery;
            Address = vehicle?.Address == null ? null : new Common.Models.Address.Address
            {
                Details = vehicle.Address.Details,
                AreaCode = vehicle.Address.AreaCode,
                CityCode = vehicle.Address.CityCode,
                CountryCode = vehicle.Address.CountryCode,
                Gps = vehicle.Address.Gps
            };
        }
    }
}
