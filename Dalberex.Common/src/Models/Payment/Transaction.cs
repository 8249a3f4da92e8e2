/*
 * One account transaction as received in JSON, with its title, amount, description, dates, host
 * and transaction numbers, status, type and pending action. The class is a DataContract and every
 * property is a DataMember, so data contract serializers can write it as well as Json.NET. The
 * Reactive attribute adds change notifications to each setter.
 */
using System;
using System.Runtime.Serialization;
using Dalberex.Common.Enums.Payment;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    [DataContract]
    public sealed class Transaction : ReactiveObject
    {
        #region Properties

        [DataMember]
        [Reactive]
        [JsonProperty("title")]
        public string Title { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("description")]
        public string Description { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("transaction_date")]
        public DateTime TransactionDate { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("host_number")]
        public string HostNumber { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("transaction_number")]
        public string TransactionNumber { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("transaction_status")]
        public TransactionStatus TransactionStatus { get; set; }

        /// <summary>
        /// Due and expiry dates are nullable, so a transaction without them deserializes with null
        /// instead of DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Reactive]
        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("expiry_date")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Typed with the TransactionStatus enum, so its JSON values are read with the same mapping
        /// as TransactionStatus.
        /// </summary>
        [DataMember]
        [Reactive]
        [JsonProperty("transaction_type")]
        public TransactionStatus TransactionType { get; set; }

        [DataMember]
        [Reactive]
        [JsonProperty("transaction_pending_action")]
        public PendingActionType TransactionPendingAction { get; set; }

        #endregion
    }
}
