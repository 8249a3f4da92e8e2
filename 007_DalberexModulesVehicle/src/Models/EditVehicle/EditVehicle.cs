namespace Dalberex.Modules.Vehicle.Models.EditVehicle
{
    public sealed class EditVehicle
    {
        public string VehicleCode { get; set; }

        public string Description { get; set; }

        public bool? IsSmokingAllowed { get; set; }

        public bool? IsDelivery { get; set; }

        public Common.Models.Address.Address Address { get; set; }
    }
}
