/*
 * Reactive trip model mapped from explicit snake_case JSON names. Besides its data, it offers a
 * copy constructor, a property map that owner trips extend, and a helper that turns a trip's dates
 * into a selection range, preferring actual trip times over booking times.
 */
using System.Collections.Generic;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models.Booking;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public class BaseTrip : ReactiveObject
    {
        [Reactive, JsonProperty("id")]
        public int Id { get; set; }

        [Reactive, JsonProperty("trip_code")]
        public string TripCode { get; set; }

        [Reactive, JsonProperty("trip_from")]
        public string TripFrom { get; set; }

        [Reactive, JsonProperty("trip_to")]
        public string TripTo { get; set; }

        [Reactive, JsonProperty("booking_from")]
        public string BookingFrom { get; set; }

        [Reactive, JsonProperty("booking_to")]
        public string BookingTo { get; set; }

        [Reactive, JsonProperty("status")]
        public int Status { get; set; }

        [Reactive, JsonProperty("address")]
        public Common.Models.Address.Address Address { get; set; }

        [Reactive, JsonProperty("country")]
        public Common.Models.Address.Country Country { get; set; }

        [Reactive, JsonProperty("vehicle_summary")]
        public VehicleSummary VehicleSummary { get; set; }

        [Reactive, JsonProperty("km_package")]
        public KmPackage KmPackage { get; set; }

        /// <summary>
        /// The readings are nullable and stay empty until recorded.
        /// </summary>
        [Reactive, JsonProperty("fuel_level_at_start")]
        public int? FuelLevelAtStart { get; set; }

        [Reactive, JsonProperty("car_mileages_at_start")]
        public int? CarMileagesAtStart { get; set; }

        [Reactive, JsonProperty("fuel_level_at_complete")]
        public int? FuelLevelAtComplete { get; set; }

        [Reactive, JsonProperty("car_mileages_at_complete")]
        public int? CarMileagesAtComplete { get; set; }

        [Reactive, JsonProperty("pickup_inspection_reason")]
        public string PickupInspectionReason { get; set; }

        [Reactive, JsonProperty("driver_inspections_at_start")]
        public List<TripInspections> DriverInspectionsAtStart { get; set; }

        [Reactive, JsonProperty("driver_inspections_at_complete")]
        public List<TripInspections> DriverInspectionsAtComplete { get; set; }

        public BaseTrip()
        {
        }

        /// <summary>
        /// Copies each member by assignment and clones nothing, so both trips hold the same
        /// inspection List objects. A null trip throws NullReferenceException on the first read.
        /// </summary>
        public BaseTrip(BaseTrip trip)
        {
            Id = trip.Id;
            TripCode = trip.TripCode;
            TripFrom = trip.TripFrom;
            TripTo = trip.TripTo;
            BookingFrom = trip.BookingFrom;
            BookingTo = trip.BookingTo;
            Status = trip.Status;
            Address = trip.Address;
            Country = trip.Country;
            VehicleSummary = trip.VehicleSummary;
            KmPackage = trip.KmPackage;
            FuelLevelAtStart = trip.FuelLevelAtStart;
            CarMileagesAtStart = trip.CarMileagesAtStart;
            FuelLevelAtComplete = trip.FuelLevelAtComplete;
            CarMileagesAtComplete = trip.CarMileagesAtComplete;
            PickupInspectionReason = trip.PickupInspectionReason;
            DriverInspectionsAtStart = trip.DriverInspectionsAtStart;
            DriverInspectionsAtComplete = trip.DriverInspectionsAtComplete;
        }

        /// <summary>
        /// Keys are fixed strings; the vehicle code and name are null when VehicleSummary is null.
        /// Each call builds a new dictionary, so callers may add keys without touching other
        /// results.
        /// </summary>
        public Dictionary<string, object> GetTripDetailsProperties() => new Dictionary<string, object>
        {
            { "TripCode", TripCode },
            { "VehicleCode", VehicleSummary?.Code },
            { "VehicleName", VehicleSummary?.MakeAndModel },
            { "TripFrom", TripFrom },
            { "TripTo", TripTo }
        };

        /// <summary>
        /// Returns null for a null trip, then picks each end on its own, with a non-blank trip time
        /// winning over the booking time. With TripFrom set and TripTo blank, the range runs from
        /// TripFrom to BookingTo. If either chosen end is still blank, it returns null; otherwise
        /// both strings are parsed through DateTimeHandler and their Date values form the range.
        /// </summary>
        public static SelectionRange GetSelectionRangeForBooking(BaseTrip trip)
        {
            if (trip == null)
            {
                return null;
            }

            var from = !string.IsNullOrWhiteSpace(trip.TripFrom) ? trip.TripFrom : trip.BookingFrom;
            var to = !string.IsNullOrWhiteSpace(trip.TripTo) ? trip.TripTo : trip.BookingTo;
            if (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(to))
            {
                return null;
            }

            return new SelectionRange(new DateTimeHandler(from).Date, new DateTimeHandler(to).Date);
        }
    }
}
