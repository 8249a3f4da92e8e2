/*
 * Plate number and expiry date shared by license models. MyVehicle.License extends this class.
 */
namespace Dalberex.Modules.Vehicle.Models.BaseVehicle
{
    public class BaseLicense
    {
        public string PlateNumber { get; set; }

        public string ExpiryDate { get; set; }
    }
}
