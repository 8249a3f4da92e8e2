/*
 * Request models for adding a vehicle. AddVehicle carries specs, address, images, license,
 * insurance, trip preferences, inspection, accessories and features. Its second constructor seeds
 * it from an existing MyVehicle. Images and documents are referenced by code strings, and
 * Insurance and AutoCareInspection expose IsValid checks. TripPreferences can likewise be seeded
 * from the common TripPreference model.
 */
using System.Collections.Generic;
using Dalberex.Modules.Vehicle.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.Models.AddVehicle
{
    public sealed class AddVehicle
    {
        public string ClientReferenceNumber { get; set; }

        public string VehicleCode { get; set; }

        public string MakeCode { get; set; }

        public string ModelCode { get; set; }

        public string TrimCode { get; set; }

        public string PriceCategoryCode { get; set; }

        public int ManufactureYear { get; set; }

        public int TransmissionType { get; set; }

        public string OdometerRangeCode { get; set; }

        public int Cc { get; set; }

        public string ChassisNumber { get; set; }

        public string Description { get; set; }

        public bool IsSmokingAllowed { get; set; }

        public bool IsDelivery { get; set; }

        public int? CarDeliveryDistance { get; set; }

        public DeliveryRange DeliveryRange { get; set; }

        /// <summary>
        /// Address, Images and License start non-null, so their members can be set without a null
        /// check. Insurance, TripPreferences, AutoCareInspection and the two lists start null
        /// unless assigned.
        /// </summary>
        public Address Address { get; set; } = new Address();

        public VehicleImages Images { get; set; } = new VehicleImages();

        /// <summary>
        /// A new license starts with OwnerCarLicense true, unlike the other bool flags.
        /// </summary>
        public License License { get; set; } = new License { OwnerCarLicense = true };

        public Insurance Insurance { get; set; }

        public TripPreferences TripPreferences { get; set; }

        public AutoCareInspection AutoCareInspection { get; set; }

        public List<Accessory> Accessories { get; set; }

        public List<Feature> Features { get; set; }

        public AddVehicle()
        {
        }

        /// <summary>
        /// Copies a MyVehicle field by field. A null vehicle yields null codes and zero or false
        /// values rather than throwing. Address, Images, License, Insurance, TripPreferences,
        /// accessories and features are not copied, so the first three keep their empty defaults.
        /// </summary>
        public AddVehicle(MyVehicle.MyVehicle vehicle)
        {
            ClientReferenceNumber = vehicle?.ClientReferenceNumber;
            VehicleCode = vehicle?.VehicleCode;
            MakeCode = vehicle?.Make?.MakeCode;
            ModelCode = vehicle?.Model?.ModelCode;
            TrimCode = vehicle?.Trim?.Code;
            PriceCategoryCode = vehicle?.PriceCategoryCode;
            ManufactureYear = vehicle?.ManufactureYear ?? 0;
            TransmissionType = vehicle?.TransmissionType ?? 0;
            OdometerRangeCode = vehicle?.OdometerRange?.OdometerRangeCode;
            Cc = vehicle?.Cc ?? 0;
            ChassisNumber = vehicle?.ChassisNumber;
            Description = vehicle?.Description;
            IsSmokingAllowed = vehicle?.IsSmokingAllowed ?? false;
            IsDelivery = vehicle?.IsDelivery ?? false;
            // Casts to int?. A null vehicle or a null distance stays null.
            CarDeliveryDistance = (int?)vehicle?.CarDeliveryDistance;
            DeliveryRange = vehicle?.SelectedDeliveryRange;
            // Always created, even for a null vehicle. The inspection date goes through
            // DateTimeHandler, and its Value is what is stored.
            AutoCareInspection = new AutoCareInspection
            {
                ImageCode = vehicle?.AutoCareInspection?.ImageCode,
                InspectionDate = new Core.FE.XAM.Utilities.DateTimeHandler(vehicle?.AutoCareInspection?.InspectionDate).Value
            };
        }
    }

    public sealed class Address
    {
        public string Details { get; set; }

        public string AreaCode { get; set; }

        public string CityCode { get; set; }

        public string CountryCode { get; set; }

        public string CountrySubdivision { get; set; }

        public string MunicipalitySubdivision { get; set; }

        public Common.Models.Address.Gps Gps { get; set; }

        public Models.Address.GpsArea GpsArea { get; set; }
    }

    public sealed class VehicleImages
    {
        public string VehicleCode { get; set; }

        public string ProfileImageCode { get; set; }

        /// <summary>
        /// The image code lists start empty, so codes can be added without a null check.
        /// </summary>
        public List<string> ExteriorImagesCodes { get; set; } = new List<string>();

        public List<string> InteriorImagesCodes { get; set; } = new List<string>();
    }

    public sealed class License
    {
        public string VehicleCode { get; set; }

        public string PlateNumber { get; set; }

        public string ChassisNumber { get; set; }

        public string ExpiryDate { get; set; }

        public string CityCode { get; set; }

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

    public sealed class Insurance
    {
        public string ProviderName { get; set; }

        public string ExpiryDate { get; set; }

        public string ImageCode { get; set; }

        /// <summary>
        /// Valid once the image code and expiry date are both non-blank. ProviderName is not
        /// checked.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(ImageCode) && !string.IsNullOrWhiteSpace(ExpiryDate);
    }

    public sealed class AutoCareInspection
    {
        public string VehicleCode { get; set; }

        public string ImageCode { get; set; }

        public string InspectionDate { get; set; }

        /// <summary>
        /// Same rule as Insurance.IsValid: both an image code and a non-blank inspection date are
        /// required.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(ImageCode) && !string.IsNullOrWhiteSpace(InspectionDate);
    }

    public sealed class TripPreferences
    {
        public string VehicleCode { get; set; }

        public double DailyRate { get; set; }

        public int MinTripDays { get; set; }

        public int? LimitRentalDays { get; set; }

        public int? MaxTripDays { get; set; }

        public bool WeeklyDiscount { get; set; }

        public bool FortnightlyDiscount { get; set; }

        public bool MonthlyDiscount { get; set; }

        public int AdvanceNoticeInDays { get; set; }

        public string BlockedStartTime { get; set; }

        public string BlockedEndTime { get; set; }

        public double? MarketSalePrice { get; set; }

        public TripPreferences()
        {
        }

        /// <summary>
        /// Copies every preference except VehicleCode and MarketSalePrice, casting MinTripDays and
        /// AdvanceNoticeInDays to int. There is no null guard, so a null tripPreference throws
        /// NullReferenceException.
        /// </summary>
        public TripPreferences(Common.Models.MyVehicle.TripPreference tripPreference)
        {
            DailyRate = tripPreference.DailyRate;
            MinTripDays = (int)tripPreference.MinTripDays;
            LimitRentalDays = tripPreference.LimitRentalDays;
            MaxTripDays = tripPreference.MaxTripDays;
            WeeklyDiscount = tripPreference.WeeklyDiscount;
            FortnightlyDiscount = tripPreference.FortnightlyDiscount;
            MonthlyDiscount = tripPreference.MonthlyDiscount;
            AdvanceNoticeInDays = (int)tripPreference.AdvanceNoticeInDays;
            BlockedStartTime = tripPreference.BlockedStartTime;
            BlockedEndTime = tripPreference.BlockedEndTime;
        }
    }

    public sealed class Accessory
    {
        public string Code { get; set; }

        public int Type { get; set; }

        public string UserDefinedName { get; set; }
    }

    public sealed class Feature
    {
        public string Code { get; set; }

        public bool BoolValue { get; set; }

        public string SelectedChoiceCode { get; set; }
    }

    /// <summary>
    /// Insurance fields keyed by VehicleCode. The provider is named InsuranceProvider here rather
    /// than ProviderName as in Insurance.
    /// </summary>
    public sealed class EditInsurance
    {
        public string VehicleCode { get; set; }

        public string InsuranceProvider { get; set; }

        public string ExpiryDate { get; set; }

        public string ImageCode { get; set; }

        public bool IsStandardInsurance { get; set; }
    }

    /// <summary>
    /// Pairs a delivery distance with its fee.
    /// </summary>
    public sealed class DeliveryTier
    {
        public double DeliveryDistance { get; set; }

        public double DeliveryFeess { get; set; }
    }
}
