/*
 * Describes one payment as read from JSON: its date, the terminal and retailer where it was made,
 * its location, amount and reference number, and the list of settlements attached to it. Each
 * property uses JsonProperty to map a snake_case key. The Fody-woven Reactive attribute makes its
 * setter raise change notifications for binding.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    public class PaymentDetails : ReactiveObject
    {
        #region Properties

        [Reactive]
        [JsonProperty("payment_date")]
        public DateTime PaymentDate { get; set; }

        [Reactive]
        [JsonProperty("terminal_code")]
        public string TerminalCode { get; set; }

        [Reactive]
        [JsonProperty("country")]
        public string Country { get; set; }

        [Reactive]
        [JsonProperty("city")]
        public string City { get; set; }

        [Reactive]
        [JsonProperty("area")]
        public string Area { get; set; }

        [Reactive]
        [JsonProperty("retailer")]
        public string Retailer { get; set; }

        [Reactive]
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [Reactive]
        [JsonProperty("reference_number")]
        public string ReferenceNumber { get; set; }

        [Reactive]
        [JsonProperty("settlements")]
        public List<Settlement> Settlements { get; set; }

        #endregion
    }
}
