/*
 * Records the checkout outcome of a single cart item: whether it was booked, the booking code
 * created for it, and an error message, each mapped to a snake_case JSON key.
 */
using System;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public sealed class CartItemCheckoutStatus : ReactiveObject
    {
        [Reactive]
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        /// <summary>
        /// A plain bool, so a missing is_booked deserializes as false.
        /// </summary>
        [Reactive]
        [JsonProperty("is_booked")]
        public bool IsBooked { get; set; }

        [Reactive]
        [JsonProperty("created_booking_code")]
        public string CreatedBookingCode { get; set; }
        
        [Reactive]
        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}
