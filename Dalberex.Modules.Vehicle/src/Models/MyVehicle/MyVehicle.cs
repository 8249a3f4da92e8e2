/*
 * A reactive vehicle model that Newtonsoft.Json maps to and from snake_case JSON keys. Raw data
 * lives in [Reactive] properties, and display strings and per-section "incomplete" flags are
 * [ObservableAsProperty] values marked [JsonIgnore], so they are never serialized. The
 * parameterless constructor wires WhenAnyValue pipelines that recompute each derived value
 * whenever its source properties change. The AddVehicle constructor chains to it first, so the
 * pipelines already exist when it copies fields, and each assignment there refreshes the derived
 * values at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Common.Models.Specs;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.BaseVehicle;
using Dalberex.Modules.Vehicle.Models.Features;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.MyVehicle
{
    public sealed partial class MyVehicle : ReactiveObject
    {
        /// <summary>
        /// Each Is…Incomplete flag is true when its source section is null or reports IsValid other
        /// than true; the pipelines are built in the parameterless constructor.
        /// </summary>
        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleDetailsIncomplete { get; }

        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleImagesIncomplete { get; }

        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleTripPrefrencesIncomplete { get; }

        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleLicenseIncomplete { get; }

        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleInsuranceIncomplete { get; }

        [ObservableAsProperty] [JsonIgnore] public bool IsVehicleAutoCareInspectionIncomplete { get; }

        /// <summary>
        /// Built from make name, model name and manufacture year joined with a space by
        /// StringUtilities.Join; the year is rendered invariantly and then passed through
        /// ConvertToCurrentCulture.
        /// </summary>
        [ObservableAsProperty]
        [JsonIgnore]
        public string VehicleMakeAndModelAndManufactureYear { get; }

        [ObservableAsProperty]
        [JsonIgnore]
        public string VehicleMakeAndModel { get; }

        [ObservableAsProperty]
        [JsonIgnore]
        public string VehicleBookings { get; }

        [ObservableAsProperty]
        [JsonIgnore]
        public string VehicleBookingsAndReviews { get; }

        /// <summary>
        /// Derived from VehicleRatingAverage through MathUtilities.Ceiling with 5 as its second
        /// argument; not serialized, unlike the average it comes from.
        /// </summary>
        [ObservableAsProperty]
        [JsonIgnore]
        public float VehicleRate { get; }

        [Reactive]
        [JsonProperty("client_reference_number")]
        public string? ClientReferenceNumber { get; set; }

        [Reactive]
        [JsonProperty("vehicle_code")]
        public string? VehicleCode { get; set; }

        [Reactive] [JsonProperty("make")] public BaseMake? Make { get; set; }

        [Reactive] [JsonProperty("model")] public BaseModel? Model { get; set; }

        [Reactive] [JsonProperty("trim")] public Trim? Trim { get; set; }

        /// <summary>
        /// Stored as a raw int; the AddVehicle constructor falls back to 3 when no source value
        /// exists.
        /// </summary>
        [Reactive]
        [JsonProperty("transmission_type")]
        public int TransmissionType { get; set; }

        [Reactive]
        [JsonProperty("description")]
        public string? Description { get; set; }

        [Reactive]
        [JsonProperty("odometer_range")]
        public OdometerRange? OdometerRange { get; set; }

        [Reactive]
        [JsonProperty("is_smoking_allowed")]
        public bool IsSmokingAllowed { get; set; }

        [Reactive] [JsonProperty("images")] public Images? Images { get; set; }

        [Reactive]
        [JsonProperty("manufacture_year")]
        public int ManufactureYear { get; set; }

        [Reactive] [JsonProperty("address")] public Common.Models.Address.Address? Address { get; set; }

        [Reactive]
        [JsonProperty("selected_delivery_range")]
        public DeliveryRange? SelectedDeliveryRange { get; set; }

        [Reactive] [JsonProperty("schedule")] public Schedule? Schedule { get; set; }

        [Reactive] [JsonProperty("profile")] public Profile? Profile { get; set; }

        [Reactive]
        [JsonProperty("accessories")]
        public List<BaseAccessory>? Accessories { get; set; }

        [Reactive] [JsonProperty("features")] public List<Feature>? Features { get; set; }

        [Reactive]
        [JsonProperty("vehicle_service_centers")]
        public List<VehicleServiceCenters>? VehicleServiceCenters { get; set; }

        [Reactive] [JsonProperty("cc")] public int Cc { get; set; }

        [Reactive]
        [JsonProperty("chassis_number")]
        public string? ChassisNumber { get; set; }

        [Reactive]
        [JsonProperty("trip_preferences")]
        public TripPreference? TripPreferences { get; set; }

        [Reactive]
        [JsonProperty("auto_care_inspection")]
        public AutoCareInspection? AutoCareInspection { get; set; }

        [Reactive]
        [JsonProperty("insurance_document")]
        public Insurance? InsuranceDocument { get; set; }

        [Reactive] [JsonProperty("license")] public License? License { get; set; }

        [Reactive]
        [JsonProperty("price_category_code")]
        public string? PriceCategoryCode { get; set; }

        [Reactive]
        [JsonProperty("vehicle_rates_and_reviews")]
        public List<VehicleRatesAndReviews>? VehicleRatesAndReviews { get; set; }

        [Reactive]
        [JsonProperty("vehicle_rating_average")]
        public float VehicleRatingAverage { get; set; }

        /// <summary>
        /// Kept as a string; the AddVehicle constructor sets it to "0" formatted with the invariant
        /// culture.
        /// </summary>
        [JsonProperty("vehicle_sum_insured")]
        [Reactive]
        public string? VehicleSumInsured { get; set; }

        [Reactive]
        [JsonProperty("is_delivery")]
        public bool IsDelivery { get; set; }

        /// <summary>
        /// Nullable: the parameterless constructor sets 0, but the AddVehicle constructor
        /// overwrites it with the source value, which may be null.
        /// </summary>
        [Reactive]
        [JsonProperty("delivery_distance")]
        public double? CarDeliveryDistance { get; set; }

        [Reactive]
        [JsonProperty("is_open_for_rent")]
        public bool IsOpenForRent { get; set; }

        [Reactive]
        [JsonProperty("is_open_for_driving_service")]
        public bool IsOpenForDrivingService { get; set; }

        [Reactive]
        [JsonProperty("license_verification_date")]
        public DateTime? LicenseVerificationDate { get; set; }

        [Reactive]
        [JsonProperty("vehicle_registration_progress")]
        public VehicleRegistrationProgress? VehicleRegistrationProgress { get; set; }

        [Reactive] [JsonProperty("status")] public int Status { get; set; }

        [Reactive]
        [JsonProperty("is_suspended")]
        public bool IsSuspended { get; set; }

        [Reactive]
        [JsonProperty("suspension_reason")]
        public string? SuspensionReason { get; set; }

        [Reactive]
        [JsonProperty("suspension_date")]
        public DateTime? SuspensionDate { get; set; }

        [Reactive]
        [JsonProperty("suspension_by_name")]
        public string? SuspensionByName { get; set; }

        [Reactive]
        [JsonProperty("is_published")]
        public bool IsPublished { get; set; }

        [Reactive]
        [JsonProperty("rejection_reason")]
        public string? RejectionReason { get; set; }

        [Reactive]
        [JsonProperty("is_incomplete")]
        public bool IsIncomplete { get; set; }

        [Reactive]
        [JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Sets up every derived property; a ReactiveUI WhenAnyValue subscription emits the current
        /// values immediately, so each derived property has a value as soon as construction ends.
        /// </summary>
        public MyVehicle()
        {
            // Assigned before the pipelines are built so a vehicle made without data reports a
            // distance of 0 rather than null.
            CarDeliveryDistance = 0d;

            // With no make or model and ManufactureYear 0, the year part still contributes "0",
            // because an int is never null.
            this.WhenAnyValue(
                    vm => vm.Make,
                    vm => vm.Model,
                    vm => vm.ManufactureYear,
                    (make, model, manufactureYear) => StringUtilities.Join(" ",
                        make?.Name,
                        model?.Name,
                        manufactureYear.ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture()))
                .ToPropertyEx(this, vm => vm.VehicleMakeAndModelAndManufactureYear);

            // Plain concatenation: null names become empty strings, so with both make and model
            // missing the result is a single space, and with only a model named B it is " B".
            this.WhenAnyValue(
                    vm => vm.Make,
                    vm => vm.Model,
                    (make, model) => make?.Name + " " + model?.Name)
                .ToPropertyEx(this, vm => vm.VehicleMakeAndModel);

            // A null Profile counts as 0 trips; for example, 12 trips gives "12 " followed by the
            // localized bookings text.
            this.WhenAnyValue(vm => vm.Profile,
                    profile =>
                        (profile?.TripsCount ?? 0).ToString(CultureInfo.InvariantCulture)
                            .ConvertToCurrentCulture() + " " +
                        AppResource.bookings)
                .ToPropertyEx(this, vm => vm.VehicleBookings);

            // Without a selector WhenAnyValue emits a tuple, where Item1 is Profile and Item2 the
            // reviews list. Only assigning a new list triggers a refresh; adding items to the same
            // List does not notify. Example: 3 trips and 2 reviews give "3 <bookings> - 2
            // <reviews>" using the resource texts.
            this.WhenAnyValue(vm => vm.Profile, vm => vm.VehicleRatesAndReviews)
                .Select(changed => (changed.Item1?.TripsCount ?? 0).ToString(CultureInfo.InvariantCulture)
                                .ConvertToCurrentCulture() + " " +
                                AppResource.bookings +
                                " - " +
                                (changed.Item2?.Count ?? 0).ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture() +
                                " " +
                                AppResource.reviews)
                .ToPropertyEx(this, vm => vm.VehicleBookingsAndReviews);

            // Recomputed only when VehicleRatingAverage itself is reassigned.
            this.WhenAnyValue(vm => vm.VehicleRatingAverage)
                .Select(vehicleRatingAverage =>
                    MathUtilities.Ceiling(vehicleRatingAverage, 5f))
                .ToPropertyEx(this, vm => vm.VehicleRate);

            // The details section counts as incomplete if any required field is missing. Checks
            // run in order and stop at the first failure; for example, a valid code, make, model,
            // odometer range and year with Cc 0 still yields true.
            this.WhenAnyValue(
                    vm => vm.VehicleCode,
                    vm => vm.Make,
                    vm => vm.Model,
                    vm => vm.OdometerRange,
                    vm => vm.ManufactureYear,
                    vm => vm.Cc,
                    (vehicleCode, make, model, odometerRange, manufactureYear, cc) =>
                    {
                        if (string.IsNullOrWhiteSpace(vehicleCode))
                            return true;

                        // Comparing with != true treats both a null make and an IsValid of false
                        // as incomplete; the model and odometer checks below follow the same
                        // pattern.
                        if (make?.IsValid != true)
                            return true;

                        if (model?.IsValid != true)
                            return true;

                        if (odometerRange?.IsValid != true)
                            return true;

                        // Zero or negative years and engine sizes count as missing, which matches
                        // the 0 defaults the AddVehicle constructor writes when data is absent.
                        if (manufactureYear <= 0)
                            return true;

                        if (cc <= 0)
                            return true;

                        return false;
                    })
                .ToPropertyEx(this, vm => vm.IsVehicleDetailsIncomplete);

            // The remaining sections each use the same null-or-invalid test on a single property.
            this.WhenAnyValue(vm => vm.Images, images => images?.IsValid != true)
                .ToPropertyEx(this, vm => vm.IsVehicleImagesIncomplete);

            this.WhenAnyValue(vm => vm.TripPreferences
                    , tripPreferences => tripPreferences?.IsValid != true)
                .ToPropertyEx(this, vm => vm.IsVehicleTripPrefrencesIncomplete);

            this.WhenAnyValue(vm => vm.License
                    , license => license?.IsValid != true)
                .ToPropertyEx(this, vm => vm.IsVehicleLicenseIncomplete);

            this.WhenAnyValue(vm => vm.InsuranceDocument
                    , insurance => insurance?.IsValid != true)
                .ToPropertyEx(this, vm => vm.IsVehicleInsuranceIncomplete);

            this.WhenAnyValue(vm => vm.AutoCareInspection,
                    autoCareInspection => autoCareInspection?.IsValid != true)
                .ToPropertyEx(this, vm => vm.IsVehicleAutoCareInspectionIncomplete);
        }

        /// <summary>
        /// Calling this() first builds the pipelines, so every assignment below updates the derived
        /// flags and strings. A null addVehicle is tolerated by the null-conditional accesses; most
        /// values then fall to null, 0, false or empty lists.
        /// </summary>
        public MyVehicle(AddVehicle.AddVehicle addVehicle)
            : this()
        {
            ClientReferenceNumber = addVehicle?.ClientReferenceNumber;

            VehicleCode = addVehicle?.VehicleCode;

            // Only the code is filled in; names and other details are not copied from addVehicle,
            // so name-based display strings show whatever BaseMake exposes for an object built
            // this way. Model, Trim and OdometerRange below follow the same code-only pattern.
            // Blank or whitespace codes yield null, which the details check treats as incomplete.
            Make = !string.IsNullOrWhiteSpace(addVehicle?.MakeCode)
                ? new BaseMake { MakeCode = addVehicle.MakeCode }
                : null;

            Model = !string.IsNullOrWhiteSpace(addVehicle?.ModelCode)
                ? new BaseModel(addVehicle.ModelCode)
                : null;

            Trim = !string.IsNullOrWhiteSpace(addVehicle?.TrimCode)
                ? new Trim(addVehicle.TrimCode)
                : null;

            // Missing transmission data falls back to 3 rather than 0.
            TransmissionType = addVehicle?.TransmissionType ?? 3;

            Description = addVehicle?.Description;

            OdometerRange = !string.IsNullOrWhiteSpace(addVehicle?.OdometerRangeCode)
                ? new OdometerRange(addVehicle.OdometerRangeCode)
                : null;

            IsSmokingAllowed = addVehicle?.IsSmokingAllowed ?? false;

            // Parenthesizing makes the extension receive null when addVehicle is null instead of
            // skipping the call.
            Images = (addVehicle?.Images).ToCommonImages();

            ManufactureYear = addVehicle?.ManufactureYear ?? 0;

            Address = addVehicle?.Address?.ToCommonAddress();

            SelectedDeliveryRange = addVehicle?.DeliveryRange;

            // Each accessory keeps its code, its user-defined name and its type, cast directly
            // from the source value to AccessoryType. A missing source list becomes an empty list,
            // not null.
            Accessories = addVehicle?.Accessories?.Select(v =>
                {
                    var baseAccessory = new BaseAccessory(v.Code)
                    {
                        Type = (AccessoryType)v.Type,
                        Name = v.UserDefinedName
                    };

                    return baseAccessory;
                })
                .ToList() ?? new List<BaseAccessory>();

            // Each feature carries only its code and a Choice holding the selected choice code; a
            // missing source list becomes an empty list.
            Features = addVehicle?.Features?.Select(f =>
                {
                    var feature = new Feature(f.Code)
                    {
                        Choice = new Choice
                        {
                            ChoiceCode = f.SelectedChoiceCode
                        }
                    };

                    return feature;
                })
                .ToList() ?? new List<Feature>();

            // AddVehicle supplies no service centers, so the list starts empty.
            VehicleServiceCenters = new List<VehicleServiceCenters>();

            Cc = addVehicle?.Cc ?? 0;

            ChassisNumber = addVehicle?.ChassisNumber;

            TripPreferences = addVehicle?.TripPreferences?.ToVehicleTripPreference();

            AutoCareInspection = addVehicle?.AutoCareInspection?.ToVehicleAutoCareInspection();

            InsuranceDocument = addVehicle?.Insurance?.ToVehicleInsurance();

            License = addVehicle?.License?.ToVehicleLicense();

            PriceCategoryCode = addVehicle?.PriceCategoryCode;

            // Reviews start as an empty list and the rating average at 0, so the
            // bookings-and-reviews text shows 0 reviews.
            VehicleRatesAndReviews = new List<VehicleRatesAndReviews>();

            VehicleRatingAverage = 0f;

            // Formatting with the invariant culture gives the ASCII string "0" whatever the device
            // culture is.
            VehicleSumInsured = 0
                .ToString(CultureInfo.InvariantCulture);

            IsDelivery = addVehicle?.IsDelivery ?? false;

            // This can replace the 0 set by the parameterless constructor with null.
            CarDeliveryDistance = addVehicle?.CarDeliveryDistance;

            // A vehicle built from AddVehicle is open for rent but not for the driving service.
            IsOpenForRent = true;

            IsOpenForDrivingService = false;

            // No verification date exists yet for a vehicle built this way.
            LicenseVerificationDate = null;

            // Both server-side completion flags start false; they are separate from the locally
            // derived Is…Incomplete flags.
            IsIncomplete = false;

            IsCompleted = false;
        }
    }
}
