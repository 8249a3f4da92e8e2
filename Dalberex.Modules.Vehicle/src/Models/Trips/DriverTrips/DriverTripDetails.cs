/*
 * Holds the full detail record of one driver trip as deserialized by Newtonsoft.Json. It extends
 * the status and location fields of TripsDriver with booking codes, fuel and odometer readings at
 * both ends, inspection lists, six vehicle photos at start and six at completion, licence images,
 * extra-usage charges and nested extension objects. Every property carries the Reactive attribute,
 * so each assignment, including those made during deserialization, raises a property-change
 * notification for bound views.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using System.Collections.Generic;
using Dalberex.Common.Models.Booking;
using ReactiveUI.Fody.Helpers;



namespace Dalberex.Modules.Vehicle.Models.Trips.DriverTrips
{
    /// <summary>
    /// Sealed, so nothing can extend these details further; the inherited TripsDriver members are
    /// read from the same JSON object.
    /// </summary>
    public sealed class DriverTripDetails : TripsDriver
    {
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("booking_code")]
        public string BookingCode { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extended_booking_code")]
        public string ExtendedBookingCode { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extended_trip_code")]
        public string ExtendedTripCode { get; set; }

        /// <summary>
        /// Nullable readings let a value that was never sent, or sent as null, be told apart from a
        /// real zero.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("fuel_tank_level_at_start")]
        public int? FuelTankLevelAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("fuel_tank_level_at_complete")]
        public int? FuelTankLevelAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("odometer_at_start")]
        public int? OdometerAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("odometer_at_complete")]
        public int? OdometerAtComplete { get; set; }

        /// <summary>
        /// Start-of-trip and accident inspections share the TripInspectionsStartTrip element type,
        /// so both lists deserialize from arrays of the same shape.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("inspections_at_start")]
        public List<TripInspectionsStartTrip> InspectionsAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("accident_inspections")]
        public List<TripInspectionsStartTrip> AccidentInspections { get; set; }

        /// <summary>
        /// Each image maps to its own JSON key, and an absent key leaves that property null, so
        /// views must tolerate any missing angle.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_front_image_at_start")]
        public Image VehicleFrontImageAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_back_image_at_start")]
        public Image VehicleBackImageAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_right_image_at_start")]
        public Image VehicleRightImageAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_left_image_at_start")]
        public Image VehicleLeftImageAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_roof_image_at_start")]
        public Image VehicleRoofImageAtStart { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_dash_board_image_at_start")]
        public Image VehicleDashBoardImageAtStart { get; set; }

        /// <summary>
        /// Completion photos mirror the six start angles one for one, so start and completion
        /// images can be compared pairwise.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_front_image_at_complete")]
        public Image VehicleFrontImageAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_back_image_at_complete")]
        public Image VehicleBackImageAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_right_image_at_complete")]
        public Image VehicleRightImageAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_left_image_at_complete")]
        public Image VehicleLeftImageAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_roof_image_at_complete")]
        public Image VehicleRoofImageAtComplete { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("vehicle_dash_board_image_at_complete")]
        public Image VehicleDashBoardImageAtComplete { get; set; }

        /// <summary>
        /// Null here means the key was absent or explicitly null in the payload.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("cancel_trip_by")]
        public int? CancelTripBy { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("complete_trip_by")]
        public int? CompleteTripBy { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("owner_phone_number")]
        public string OwnerPhoneNumber { get; set; }

        /// <summary>
        /// Non-nullable values default to false or 0 when the key is absent, but Newtonsoft.Json
        /// throws if the key is present with a null value.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("accident_reported")]
        public bool AccidentReported { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("service_center_name")]
        public string ServiceCenterName { get; set; }
       
        /// <summary>
        /// Unlike the snake-case keys around it, this JSON key ends in camel case, and the
        /// attribute text must stay in step with the payload.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("service_center_branch_viewModel")]
        public ServiceCenterBranches ServiceCenterBranchViewModel { get; set; }
        
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("exceed_allowed_cancellation_hours")]
        public bool ExceedAllowedCancellationHours { get; set; }

        /// <summary>
        /// Because ExtraLiters is a plain int, a payload without extra_liters yields 0 regardless
        /// of what ExtraLitersFee holds.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extra_liters")]
        public int ExtraLiters { get; set; }
        
        /// <summary>
        /// Fees use decimal, so an amount such as 12.50 deserializes without binary floating-point
        /// rounding.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extra_liters_fee")]
        public decimal ExtraLitersFee { get; set; }
        
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extra_kilo_meters")]
        public int ExtraKiloMeters { get; set; }
        
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extra_kilo_meters_fee")]
        public decimal ExtraKiloMetersFee { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("license_back_image")]
        public Image LicenseBackImage { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("license_front_image")]
        public Image LicenseFrontImage { get; set; }

        /// <summary>
        /// ExtendedBooking is a NormalBookingDriver and ExtendedTrip is a BaseTrip, and each is
        /// null when its key is absent or null.
        /// </summary>
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extended_booking")]
        public NormalBookingDriver ExtendedBooking { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("extended_trip")]
        public BaseTrip ExtendedTrip { get; set; }


        /// <summary>
        /// When a payload omits inspections_at_start or accident_inspections, these lists stay
        /// empty, so callers can iterate without null checks; an explicit null in the JSON still
        /// replaces them with null.
        /// </summary>
        public DriverTripDetails()
        {
            InspectionsAtStart = new List<TripInspectionsStartTrip>();
            AccidentInspections = new List<TripInspectionsStartTrip>();
        }
    }
}
