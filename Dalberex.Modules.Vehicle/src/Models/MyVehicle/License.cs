/*
 * License read back for an existing vehicle. It holds full Image objects plus a verification
 * status, and exposes each image's code through a read-only property, matching the code fields of
 * the add-vehicle License.
 */
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Models.MyVehicle
{
    public sealed class License : BaseVehicle.BaseLicense
    {
        public string ChassisNumber { get; set; }

        public string CityCode { get; set; }

        public Common.Enums.VerificationStatus? VerificationStatus { get; set; }

        public bool OwnerCarLicense { get; set; }

        public bool OwnedByCompany { get; set; }

        public Image FrontImage { get; set; }

        public Image BackImage { get; set; }

        public Image FrontIDImage { get; set; }

        public Image BackIDImage { get; set; }

        public Image CompanyTaxCardFrontImage { get; set; }

        public Image CompanyTaxCardBackImage { get; set; }

        public Image CompanyCommercialRecordImage { get; set; }

        /// <summary>
        /// Each code property returns null when its image is null.
        /// </summary>
        public string FrontImageCode => FrontImage?.ImageCode;

        public string BackImageCode => BackImage?.ImageCode;

        public string FrontIDImageCode => FrontIDImage?.ImageCode;

        public string BackIDImageCode => BackIDImage?.ImageCode;

        public string CompanyTaxCardFrontImageCode => CompanyTaxCardFrontImage?.ImageCode;

        public string CompanyTaxCardBackImageCode => CompanyTaxCardBackImage?.ImageCode;

        public string CompanyCommercialRecordImageCode => CompanyCommercialRecordImage?.ImageCode;

        /// <summary>
        /// Valid when the plate number, expiry date and both front and back image codes are
        /// non-blank. The ID images, company documents, chassis number and city are not required.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(PlateNumber) && !string.IsNullOrWhiteSpace(ExpiryDate)
                               && !string.IsNullOrWhiteSpace(FrontImageCode) && !string.IsNullOrWhiteSpace(BackImageCode);
    }
}
