/*
 * Holds the owner's full record of one trip as received in JSON. It extends the owner trip summary
 * with booking and extension codes, fuel and odometer readings, inspections and photos at start
 * and completion, cancellation and completion markers, service center data and extra-usage
 * charges. The constructor creates both inspection lists, so reading code never meets null when
 * the JSON leaves them out. Every other member is a reactive property that Newtonsoft fills
 * through its snake_case key.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips
{
    public sealed class OwnerTripDetails : TripOwner
    {
        #region Property
        [Reactive, JsonProperty("booking_code")]
        public string BookingCode { get; set; }
        [Reactive, JsonProperty("extended_booking_code")]
        public string ExtendedBookingCode { get; set; }
        [Reactive, JsonProperty("extended_trip_code")]
        public string ExtendedTripCode { get; set; }
        /// <summary>
        /// The readings are nullable, so a missing start or completion value stays null, which
        /// callers can tell apart from a real reading of 0.
        /// </summary>
        [Reactive, JsonProperty("fuel_tank_level_at_start")]
        public int? FuelTankLevelAtStart { get; set; }
        [Reactive, JsonProperty("fuel_tank_level_at_complete")]
        public int? FuelTankLevelAtComplete { get; set; }
        [Reactive, JsonProperty("odometer_at_start")]
        public int? OdometerAtStart { get; set; }
        [Reactive, JsonProperty("odometer_at_complete")]
        public int? OdometerAtComplete { get; set; }
        [Reactive, JsonProperty("inspections_at_start")]
        public List<TripInspectionsStartTrip> TripInspectionsAtStart { get; set; }
        [Reactive, JsonProperty("accident_inspections")]
        public List<TripInspectionsStartTrip> AccidentInspections { get; set; }
        /// <summary>
        /// Six photos per phase (front, back, right, left, roof and dashboard) are stored once at
        /// start and again at completion, each in its own property rather than in a collection.
        /// </summary>
        [Reactive, JsonProperty("vehicle_front_image_at_start")]
        public Image VehicleFrontImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_back_image_at_start")]
        public Image VehicleBackImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_right_image_at_start")]
        public Image VehicleRightImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_left_image_at_start")]
        public Image VehicleLeftImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_roof_image_at_start")]
        public Image VehicleRoofImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_dash_board_image_at_start")]
        public Image VehicleDashBoardImageAtStart { get; set; }
        [Reactive, JsonProperty("vehicle_front_image_at_complete")]
        public Image VehicleFrontImageAtComplete { get; set; }
        [Reactive, JsonProperty("vehicle_back_image_at_complete")]
        public Image VehicleBackImageAtComplete { get; set; }
        [Reactive, JsonProperty("vehicle_right_image_at_complete")]
        public Image VehicleRightImageAtComplete { get; set; }
        [Reactive, JsonProperty("vehicle_left_image_at_complete")]
        public Image VehicleLeftImageAtComplete { get; set; }
        [Reactive, JsonProperty("vehicle_roof_image_at_complete")]
        public Image VehicleRoofImageAtComplete { get; set; }
        [Reactive, JsonProperty("vehicle_dash_board_image_at_complete")]
        public Image VehicleDashBoardImageAtComplete { get; set; }
        /// <summary>
        /// These are null when the key is missing or null; this class gives the numbers no meaning.
        /// </summary>
        [Reactive, JsonProperty("cancel_trip_by")]
        public int? CancelTripBy { get; set; }
        [Reactive, JsonProperty("complete_trip_by")]
        public int? CompleteTripBy { get; set; }
        [Reactive, JsonProperty("accident_reported")]
        public bool AccidentReported { get; set; }
        [Reactive, JsonProperty("service_center_name")]
        public string ServiceCenterName { get; set; }
        [Reactive, JsonProperty("service_center_branch_viewModel")]
        public ServiceCenterBranches ServiceCenterBranchViewModel { get; set; }
        /// <summary>
        /// Each extra count and its fee are separate fields. Nothing here computes a fee from a
        /// count, and a missing count reads as 0.
        /// </summary>
        [Reactive, JsonProperty("extra_liters")]
        public int ExtraLiters { get; set; }
        [Reactive, JsonProperty("extra_liters_fee")]
        public decimal ExtraLitersFee { get; set; }
        [Reactive, JsonProperty("extra_kilo_meters")]
        public int ExtraKiloMeters { get; set; }
        [Reactive, JsonProperty("extra_kilo_meters_fee")]
        public decimal ExtraKiloMetersFee { get; set; }
        /// <summary>
        /// Nested objects describing an extension are deserialized as their declared types and stay
        /// null when absent.
        /// </summary>
        [Reactive, JsonProperty("extended_booking")]
        public NormalBookingOwner ExtendedBooking { get; set; }
        [Reactive, JsonProperty("extended_trip")]
        public BaseTrip ExtendedTrip { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// The lists are created here, before deserialization fills the properties, so a response
        /// without the inspection keys leaves them empty rather than null.
        /// </summary>
        public OwnerTripDetails()
        {
            TripInspectionsAtStart = new List<TripInspectionsStartTrip>();
            AccidentInspections = new List<TripInspectionsStartTrip>();
        }

        #endregion
    }
}
