/*
 * Adds a numeric trip status and pick-up and drop-off locations to the owner trip base, each
 * mapped from a snake_case JSON key and raising change notifications.
 */
using Dalberex.Common.Models.Booking;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips
{
    public class TripOwner : BaseOwnerTrip
    {
        #region Property
        /// <summary>
        /// A missing status reads as 0.
        /// </summary>
        [Reactive, JsonProperty("trip_status")]
        public int TripStatus { get; set; }
        [Reactive, JsonProperty("pick_up")]
        public DeliveryLocation PickUp { get; set; }
        [Reactive, JsonProperty("drop_off")]
        public DeliveryLocation DropOff { get; set; }

        #endregion
    }
}
