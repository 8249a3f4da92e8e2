/*
 * Holds the expected invoice figures for a booking on top of InvoiceDetails, mapped from
 * snake_case JSON keys by Newtonsoft.Json; the Reactive attribute has ReactiveUI.Fody weave change
 * notifications into each setter so bound views update when values arrive.
 */
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment.BookingInvoice
{
    public sealed class ExpectedBookingInvoice : InvoiceDetails
    {
        [Reactive]
        [JsonProperty("total_per_day")]
        public decimal? TotalPerDay { get; set; }

        [Reactive]
        [JsonProperty("saved_percent")]
        public decimal? SavedPercent { get; set; }

        [Reactive]
        [JsonProperty("total_before_discount")]
        public decimal? TotalBeforeDiscount { get; set; }

        [Reactive]
        [JsonProperty("total_before_vat")]
        public decimal? TotalBeforeVat { get; set; }

        [Reactive]
        [JsonProperty("dalberex_credit")]
        public decimal? DalberexCredit { get; set; }

        [Reactive]
        [JsonProperty("referral_credit")]
        public decimal? ReferralCredit { get; set; }

        /// <summary>
        /// Unlike the nullable amounts above, this and ExcessKilometerFees default to 0 when the
        /// JSON key is missing, so zero cannot be told apart from no value.
        /// </summary>
        [Reactive]
        [JsonProperty("included_kilometers")]
        public int IncludedKilometers { get; set; }

        [Reactive]
        [JsonProperty("excess_kilometer_fees")]
        public decimal ExcessKilometerFees { get; set; }
    }
}
