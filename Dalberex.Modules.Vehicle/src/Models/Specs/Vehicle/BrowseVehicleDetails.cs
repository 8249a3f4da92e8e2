/*
 * Holds everything shown about a single browsed vehicle as a ReactiveObject whose marked
 * properties raise change notifications, mapped from snake_case JSON. Two properties build display
 * text from other members: the title joins make, model and year, and the summary line combines
 * trip and review counts. OwnerVehicle is a list of these, and ModelPriceCategory is a code and
 * name pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Features;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    /// <summary>
    /// With opt-out serialization, every public property is read and written unless it is excluded,
    /// and names map to snake_case, so VehicleCode becomes vehicle_code. Get-only properties such
    /// as the title text are written on serialization but never read back.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut, NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class BrowseVehicleDetails : ReactiveObject
    {
        /// <summary>
        /// The Reactive attribute makes the setter raise ReactiveObject change notifications once
        /// Fody weaves it.
        /// </summary>
        [Reactive] public string VehicleCode { get; set; }
        [Reactive] public string ClientReferenceNumber { get; set; }
        [Reactive] public string ChassisNumber { get; set; }
        [Reactive] public string Description { get; set; }
        [Reactive] public string OwnerId { get; set; }
        [Reactive] public string OwnerName { get; set; }
        [Reactive] public int ManufactureYear { get; set; }
        [Reactive] public int Cc { get; set; }
        [Reactive] public TransmissionType TransmissionType { get; set; }
        [Reactive] public BaseMake Make { get; set; }
        [Reactive] public BaseModel Model { get; set; }
        /// <summary>
        /// Drops blank parts and joins the rest with single spaces, so make null, model M and year
        /// Y give "M Y". The year is never dropped, because its string is never blank; a year of 0
        /// still shows as "0".
        /// </summary>
        public string VehicleMakeAndModelAndManufactureYear =>
            string.Join(" ", System.Linq.Enumerable.Where(new[] { Make?.Name, Model?.Name, ManufactureYear.ToString() }, part => !string.IsNullOrWhiteSpace(part)));
        [Reactive] public Trim Trim { get; set; }
        [Reactive] public OdometerRange OdometerRange { get; set; }
        [Reactive] public int? AutoCareInspectionStatus { get; set; }
        [Reactive] public AutoCareInspection AutoCareInspection { get; set; }
        /// <summary>
        /// Unlike its neighbours, this property carries no Reactive attribute, so setting it raises
        /// no change notification.
        /// </summary>
        public bool? AutoCareInspectionAvailable { get; set; }
        [Reactive] public Images Images { get; set; }
        [Reactive] public Common.Models.Address.Address Address { get; set; }
        [Reactive] public License License { get; set; }
        [Reactive] public List<BaseAccessory> Accessories { get; set; }
        [Reactive] public List<Feature> Features { get; set; }
        [Reactive] public bool IsStandardInsurance { get; set; }
        [Reactive] public ModelPriceCategory ModelPriceCategory { get; set; }
        [Reactive] public TripPreference TripPreferences { get; set; }
        [Reactive] public List<VehicleServiceCenters> VehicleServiceCenters { get; set; }
        [Reactive] public List<CustomSchedulePeriods> Bookings { get; set; }
        [Reactive] public Schedule Schedule { get; set; }
        [Reactive] public Profile Profile { get; set; }
        [Reactive] public List<Common.Models.Specs.VehicleRatesAndReviews> VehicleRatesAndReviews { get; set; }
        [Reactive] public float VehicleRatingAverage { get; set; }
        [Reactive] public int VehicleRate { get; set; }
        /// <summary>
        /// A missing profile or review list counts as 0. Each count is formatted with the invariant
        /// culture and then passed through ConvertToCurrentCulture before the localized words are
        /// added. With 3 trips and 2 reviews, the text reads: 3, the bookings word, a dash, 2, the
        /// reviews word.
        /// </summary>
        public string VehicleBookingsAndReviews =>
            (Profile?.TripsCount ?? 0).ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture() + " " + AppResource.bookings + " - " +
            (VehicleRatesAndReviews?.Count ?? 0).ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture() + " " + AppResource.reviews;
        [Reactive] public bool IsSmokingAllowed { get; set; }
        [Reactive] public bool IsDelivery { get; set; }
        [Reactive] public double? DeliveryDistance { get; set; }
        [Reactive] public bool IsFavorite { get; set; }
        [Reactive] public FavoriteSource FavoriteSource { get; set; }
        [Reactive] public int Status { get; set; }
        [Reactive] public bool IsOpenForDrivingService { get; set; }
        [Reactive] public bool IsOpenForRent { get; set; }
        [Reactive] public DateTime? AddingDate { get; set; }
        [Reactive] public bool IsPublished { get; set; }
        [Reactive] public DateTime? PublishDate { get; set; }
        [Reactive] public string PublishedBy { get; set; }
        [Reactive] public DateTime? UnpublishDate { get; set; }
        [Reactive] public string UnpublishedBy { get; set; }
        [Reactive] public bool IsSuspended { get; set; }
        [Reactive] public string SuspensionReason { get; set; }
        [Reactive] public string SuspensionByName { get; set; }
        [Reactive] public DateTime? SuspensionDate { get; set; }
    }

    /// <summary>
    /// A named list type of vehicle details with no members of its own.
    /// </summary>
    public class OwnerVehicle : List<BrowseVehicleDetails>
    {
    }

    public sealed class ModelPriceCategory
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
