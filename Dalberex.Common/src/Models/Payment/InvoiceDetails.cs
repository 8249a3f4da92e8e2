/*
 * Holds one invoice in the shape it takes in JSON. Newtonsoft.Json maps each snake_case key to a
 * property, and ReactiveUI.Fody turns each [Reactive] auto-property into one that raises a change
 * notification whenever its value is replaced. Amounts are nullable decimals, so a key that is
 * absent or null stays null rather than becoming zero. The Has... helpers tell callers whether an
 * amount is present and non-zero. IsPaymentFailed derives a failed state from the payment method
 * and the status together.
 */
using System;
using System.Collections.Generic;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    /// <summary>
    /// Extends ReactiveObject, which supplies the PropertyChanged plumbing that the woven setters
    /// call.
    /// </summary>
    public class InvoiceDetails : ReactiveObject
    {
        [Reactive, JsonProperty("code")] public string Code { get; set; }

        [Reactive, JsonProperty("host_number")]
        public string HostNumber { get; set; }

        [Reactive, JsonProperty("invoice_number")]
        public string InvoiceNumber { get; set; }

        [Reactive, JsonProperty("dependency_invoice_number")]
        public string DependencyInvoiceNumber { get; set; }

        [Reactive, JsonProperty("dependent_invoice_number")]
        public string DependentInvoiceNumber { get; set; }

        [Reactive, JsonProperty("title")] public string Title { get; set; }
        /// <summary>
        /// Setting Lines or Settlements raises a change notification only when the list itself is
        /// replaced; adding or removing items in place does not.
        /// </summary>
        [Reactive, JsonProperty("lines")] public List<InvoiceLine> Lines { get; set; }

        [Reactive, JsonProperty("settlements")]
        public List<Settlement> Settlements { get; set; }

        [Reactive, JsonProperty("sub_total")] public decimal? SubTotal { get; set; }
        [Reactive, JsonProperty("discount")] public decimal? Discount { get; set; }
        [Reactive, JsonProperty("credit")] public decimal? Credit { get; set; }
        [Reactive, JsonProperty("settled_amount")] public decimal? SettledAmount { get; set; }
        [Reactive, JsonProperty("rounding")] public decimal? Rounding { get; set; }
        [Reactive, JsonProperty("vat")] public decimal? Vat { get; set; }

        [Reactive, JsonProperty("out_standing_balance")]
        public decimal? OutStandingBalance { get; set; }

        [Reactive, JsonProperty("total_due")] public decimal? TotalDue { get; set; }
        [Reactive, JsonProperty("total")] public decimal? Total { get; set; }

        /// <summary>
        /// Nullable, so an invoice with no payment_method value never matches IsPaymentFailed,
        /// whatever its status.
        /// </summary>
        [Reactive, JsonProperty("payment_method")]
        public Enums.Payment.PaymentMethods? PaymentMethod { get; set; }

        /// <summary>
        /// Plain bools, so an absent key reads as false.
        /// </summary>
        [Reactive, JsonProperty("price_boost")]
        public bool PriceBoost { get; set; }

        [Reactive, JsonProperty("price_discount")]
        public bool PriceDiscount { get; set; }

        /// <summary>
        /// Unlike PaymentMethod, InvoiceType and Status are not nullable: a missing key leaves the
        /// enum's default value, which the model cannot tell apart from a real one.
        /// </summary>
        [Reactive, JsonProperty("invoice_type")]
        public PaymentMode InvoiceType { get; set; }

        [Reactive, JsonProperty("invoice_type_code")]
        public string InvoiceTypeCode { get; set; }

        [Reactive, JsonProperty("status")] public TransactionStatus Status { get; set; }
        [Reactive, JsonProperty("due_date")] public DateTime? DueDate { get; set; }
        [Reactive, JsonProperty("expiry_date")] public DateTime? ExpiryDate { get; set; }

        [Reactive, JsonProperty("admin_approval_status")]
        public AdminApprovalStatus? AdminApprovalStatus { get; set; }

        [Reactive, JsonProperty("approved_by")]
        public string ApprovedBy { get; set; }

        /// <summary>
        /// Each date here is a nullable DateTime, so a missing or null key stays null instead of
        /// DateTime.MinValue.
        /// </summary>
        [Reactive, JsonProperty("approval_date")]
        public DateTime? ApprovalDate { get; set; }

        [Reactive, JsonProperty("escalated_by")]
        public string EscalatedBy { get; set; }

        [Reactive, JsonProperty("escalation_date")]
        public DateTime? EscalationDate { get; set; }

        [Reactive, JsonProperty("cancelled_by")]
        public string CancelledBy { get; set; }

        [Reactive, JsonProperty("cancellation_date")]
        public DateTime? CancellationDate { get; set; }

        [Reactive, JsonProperty("cancellation_reason")]
        public string CancellationReason { get; set; }

        [Reactive, JsonProperty("rejected_by")]
        public string RejectedBy { get; set; }

        [Reactive, JsonProperty("rejected_date")]
        public DateTime? RejectedDate { get; set; }

        /// <summary>
        /// Nullable, so having no pending action is kept apart from every enum value.
        /// </summary>
        [Reactive, JsonProperty("pending_action")]
        public PendingActionType? PendingAction { get; set; }

        [Reactive, JsonProperty("comment")] public string Comment { get; set; }

        /// <summary>
        /// Each Has... method hands its amount to the HasNonZeroValue extension from
        /// Core.FE.XAM.Extensions, so that extension decides how null and zero are treated, in the
        /// same way for every amount.
        /// </summary>
        public bool HasCredit()
        {
            return Credit.HasNonZeroValue();
        }

        public bool HasSettledAmount()
        {
            return SettledAmount.HasNonZeroValue();
        }

        public bool HasRounding()
        {
            return Rounding.HasNonZeroValue();
        }

        public bool HasVat()
        {
            return Vat.HasNonZeroValue();
        }

        public bool HasOutStandingBalance()
        {
            return OutStandingBalance.HasNonZeroValue();
        }

        public bool HasTotalDue()
        {
            return TotalDue.HasNonZeroValue();
        }

        public bool HasTotal()
        {
            return Total.HasNonZeroValue();
        }

        // Payment failed if payment method is card or pay to mobile and status is pending or open or partially settled

        public bool IsPaymentFailed() => PaymentMethod is Enums.Payment.PaymentMethods.CreditCard or Enums.Payment.PaymentMethods.PayToMobile &&
            Status is TransactionStatus.Pending or TransactionStatus.Open or TransactionStatus.PartiallySettled;
    }
}
