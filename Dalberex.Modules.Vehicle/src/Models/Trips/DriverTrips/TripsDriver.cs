/*
 * Extends BaseDriverTrip with a trip status code and pick-up and drop-off locations, each mapped
 * from a snake-case JSON key and raising ReactiveUI change notifications when set;
 * DriverTripDetails builds on this class.
 */
using Dalberex.Common.Models.Booking;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Trips.DriverTrips
{
    public class TripsDriver : BaseDriverTrip
    {
        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("trip_status")]
        public int TripStatus { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("pick_up")]
        public DeliveryLocation PickUp { get; set; }

        [ReactiveUI.Fody.Helpers.ReactiveAttribute]
        [Newtonsoft.Json.JsonPropertyAttribute("drop_off")]
        public DeliveryLocation DropOff { get; set; }
    }
}
