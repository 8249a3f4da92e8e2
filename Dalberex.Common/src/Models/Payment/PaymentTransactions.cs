/*
 * JSON-bound snapshot of a transaction list with the available and total balances, and Fody-woven
 * change notifications on each property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    public sealed class PaymentTransactions : ReactiveObject
    {
        #region Properties

        [Reactive]
        [JsonProperty("transactions")]
        public List<Transaction> Transactions { get; set; }

        [Reactive]
        [JsonProperty("available_balance")]
        public decimal AvailableBalance { get; set; }

        [Reactive]
        [JsonProperty("total_balance")]
        public decimal TotalBalance { get; set; }

        #endregion
    }
}
