/*
 * Separate payloads for a vehicle's base specs, its features and accessories, its address with
 * delivery options, and its license documents. Every payload except the base specs carries the
 * vehicle code alongside its own fields. The image fields hold image codes rather than images.
 */
using System.Collections.Generic;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.Models.PartialAddVehicle
{
    public sealed class BaseVehicle
    {
        public string MakeCode { get; set; }

        public string ModelCode { get; set; }

        public int ManufactureYear { get; set; }

        public int Cc { get; set; }

        public string OdometerRangeCode { get; set; }

        public int TransmissionType { get; set; }
    }

    public sealed class VehicleFeatures
    {
        public string VehicleCode { get; set; }

        public string Description { get; set; }

        public bool IsSmokingAllowed { get; set; }

        /// <summary>
        /// The accessory and feature item types come from the AddVehicle models, not from the Specs
        /// models.
        /// </summary>
        public List<AddVehicle.Accessory> Accessories { get; set; }

        public List<AddVehicle.Feature> Features { get; set; }
    }

    public sealed class VehicleAddress
    {
        public string VehicleCode { get; set; }

        public string AreaCode { get; set; }

        public string CityCode { get; set; }

        public string CountryCode { get; set; }

        public string CountrySubdivision { get; set; }

        public string MunicipalitySubdivision { get; set; }

        public string Details { get; set; }

        public Gps Gps { get; set; }

        public GpsArea GpsArea { get; set; }

        public bool IsDelivery { get; set; }

        /// <summary>
        /// Delivery settings sit in their own object beside IsDelivery; the two values are set
        /// separately.
        /// </summary>
        public DeliveryRange DeliveryRange { get; set; }

        /// <summary>
        /// Nullable, so a missing distance is distinct from zero.
        /// </summary>
        public int? CarDeliveryDistance { get; set; }
    }

    public class CarLicense
    {
        public string VehicleCode { get; set; }

        public string CityCode { get; set; }

        public string PlateNumber { get; set; }

        public string ChassisNumber { get; set; }

        public string ExpiryDate { get; set; }

        public bool OwnerCarLicense { get; set; }

        public bool OwnedByCompany { get; set; }

        public string FrontImageCode { get; set; }

        public string BackImageCode { get; set; }

        public string FrontIDImageCode { get; set; }

        public string BackIDImageCode { get; set; }

        public string CompanyTaxCardFrontImageCode { get; set; }

        public string CompanyTaxCardBackImageCode { get; set; }

        public string CompanyCommercialRecordImageCode { get; set; }
    }

    /// <summary>
    /// Adds no members; it carries the same fields as CarLicense under a distinct type.
    /// </summary>
    public sealed class EditLicense : CarLicense
    {
    }
}
