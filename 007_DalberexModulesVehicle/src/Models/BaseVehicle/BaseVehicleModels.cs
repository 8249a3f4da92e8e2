namespace Dalberex.Modules.Vehicle.Models.BaseVehicle
{
    public sealed class BaseLicense
    {
        public string PlateNumber { get; set; }

        public string ExpiryDate { get; set; }
    }
}
