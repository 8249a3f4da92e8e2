/*
 * Converts an add-vehicle License into the MyVehicle License. It copies plate number, expiry date
 * and city code, and wraps each of the seven image codes in an Image; a null source yields null.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using License = Dalberex.Modules.Vehicle.Models.MyVehicle.License;

namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class VehicleLicenseExtensions
    {
        public static License ToVehicleLicense(this Models.AddVehicle.License addVehicleLicense)
        {
            if (addVehicleLicense is null)
                return null;

            // Unlike the images mapper, no code is checked for blank here. Every image property
            // gets a new Image built from its code as given, whatever that code holds.
            return new License
            {
                PlateNumber = addVehicleLicense.PlateNumber,
                ExpiryDate = addVehicleLicense.ExpiryDate,
                CityCode = addVehicleLicense.CityCode,

                FrontImage = new Image(addVehicleLicense.FrontImageCode),
                BackImage = new Image(addVehicleLicense.BackImageCode),

                FrontIDImage = new Image(addVehicleLicense.FrontIDImageCode),
                BackIDImage = new Image(addVehicleLicense.BackIDImageCode),

                CompanyTaxCardFrontImage = new Image(addVehicleLicense.CompanyTaxCardFrontImageCode),
                CompanyTaxCardBackImage = new Image(addVehicleLicense.CompanyTaxCardBackImageCode),

                CompanyCommercialRecordImage = new Image(addVehicleLicense.CompanyCommercialRecordImageCode)
            };
        }
    }
}
