/*
 * Converts an add-vehicle Insurance into the MyVehicle Insurance, keeping the image code, provider
 * name and expiry date.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class VehicleInsuranceExtensions
    {
        public static Insurance ToVehicleInsurance(this Models.AddVehicle.Insurance addInsurance)
        {
            // Both null input and input whose IsValid is not true yield null.
            if (addInsurance?.IsValid != true)
                return null;

            return new Insurance
            {
                Image = new Image { ImageCode = addInsurance.ImageCode },
                ProviderName = addInsurance.ProviderName,
                ExpiryDate = addInsurance.ExpiryDate
            };
        }
    }
}
