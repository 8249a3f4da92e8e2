/*
 * Carries the result of checking out a booking cart: a transaction id, its overall status and one
 * status entry per item, all as change-notifying properties mapped to snake_case JSON keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public sealed class CartCheckout : ReactiveObject
    {
        [Reactive]
        [JsonProperty("transaction_id")]
        public Guid TransactionId { get; set; }
        
        [Reactive]
        [JsonProperty("status")]
        public BookingCartTransactionStatus Status { get; set; }
        
        /// <summary>
        /// Items has no initializer, so it stays null until it is assigned or deserialized.
        /// </summary>
        [Reactive]
        [JsonProperty("items")]
        public List<CartItemCheckoutStatus> Items { get; set; }
    }
}
