/*
 * One settlement entry, read from JSON, recording its number, settled amount, type, payment
 * method, card code and an optional settlement date.
 */
using System;
using Dalberex.Common.Enums.Payment;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    public sealed class Settlement : ReactiveObject
    {
        #region Properties

        [Reactive]
        [JsonProperty("number")]
        public string Number { get; set; }

        [Reactive]
        [JsonProperty("settled_amount")]
        public decimal SettledAmount { get; set; }

        [Reactive]
        [JsonProperty("type")]
        public SettlementTypes Type { get; set; }

        /// <summary>
        /// Fully qualified because, inside this namespace, the bare name PaymentMethods resolves to
        /// the child namespace and not to the enum.
        /// </summary>
        [Reactive]
        [JsonProperty("payment_method")]
        public Enums.Payment.PaymentMethods PaymentMethod { get; set; }

        [Reactive]
        [JsonProperty("credit_code")]
        public string CreditCardCode { get; set; }

        [Reactive]
        [JsonProperty("settlement_date")]
        public DateTime? SettlementDate { get; set; }

        #endregion
    }
}
