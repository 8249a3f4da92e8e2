/*
 * Turns payment API models into ready-to-show rows for transaction lists and detail screens.
 * Amounts and dates become strings through two helpers on DrarinoTransaction, which the owner,
 * expected-earning, credit-note and payment-detail classes reuse. Amounts lose their sign and get
 * two decimals with grouping, while dates use DateTimeHandler's localized text. Both then pass
 * through NumbersHandler for the current culture. Enum values are carried over by casting through
 * int, so source and target enums must share numeric values. Missing optional dates give null
 * strings rather than formatted defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Payment;

namespace Dalberex.Modules.Payment.Models.Observables
{
    /// <summary>
    /// Row for a driver-side transaction; every value is fixed in the constructor.
    /// </summary>
    public class DrarinoTransaction
    {
        public DrarinoTransaction(Transaction transaction)
        {
            Title = transaction.Title;
            Description = transaction.Description;
            TransactionAmount = FormatAmount(transaction.Amount);
            TransactionDate = FormatDate(transaction.TransactionDate);
            // A transaction without an expiry date gets a null ExpiryDate string.
            ExpiryDate = transaction.ExpiryDate is null ? null : FormatDate(transaction.ExpiryDate.Value);
            TransactionStatus = (int)transaction.TransactionStatus;
            // Casting through int maps by number, not by name; a number with no TransactionType
            // member is kept unchanged as an undefined value.
            TransactionType = (TransactionType)(int)transaction.TransactionType;
            // An invoice-payment pending action gives PaymentMode.Offline's number. Otherwise
            // invoices give 0 and every other type gives 1; for example, an invoice with no
            // pending action gives 0.
            TransactionMode = transaction.TransactionPendingAction == PendingActionType.InvoicePayment ? (int)PaymentMode.Offline : TransactionType == TransactionType.Invoice ? 0 : 1;
            TransactionNumber = transaction.TransactionNumber;
            HostNumber = transaction.HostNumber;
        }

        public string Title { get; }
        public string Description { get; }
        public string TransactionAmount { get; }
        public string TransactionDate { get; }
        public string ExpiryDate { get; }
        public int TransactionStatus { get; }
        public int TransactionMode { get; }
        public string TransactionNumber { get; }
        public TransactionType TransactionType { get; }
        public string HostNumber { get; }

        /// <summary>
        /// Absolute value with N2 in invariant culture: -1234.5 becomes "1,234.50", so a refund and
        /// a charge look alike.
        /// </summary>
        internal static string FormatAmount(decimal amount) =>
            NumbersHandler.ConvertToCurrentCulture(Math.Abs(amount).ToString("N2", CultureInfo.InvariantCulture));

        /// <summary>
        /// Uses DateTimeHandler's Localized text, then the same culture conversion as amounts.
        /// </summary>
        internal static string FormatDate(DateTime date) => NumbersHandler.ConvertToCurrentCulture(new DateTimeHandler(date).Localized);
    }

    /// <summary>
    /// Row for an owner-side transaction, read onto PaymentType instead of TransactionType.
    /// </summary>
    public class OwnerTransaction
    {
        public OwnerTransaction(Transaction transaction)
        {
            Title = transaction.Title;
            Description = transaction.Description;
            TransactionAmount = DrarinoTransaction.FormatAmount(transaction.Amount);
            TransactionDate = DrarinoTransaction.FormatDate(transaction.TransactionDate);
            TransactionStatus = (int)transaction.TransactionStatus;
            TransactionType = (PaymentType)(int)transaction.TransactionType;
            // Only TripPayout rows get mode 1; every other payment type gets 0.
            TransactionMode = TransactionType == PaymentType.TripPayout ? 1 : 0;
            TransactionNumber = transaction.TransactionNumber;
            HostNumber = transaction.HostNumber;
        }

        public string Title { get; }
        public string Description { get; }
        public string TransactionAmount { get; }
        public string TransactionDate { get; }
        public int TransactionStatus { get; }
        public int TransactionMode { get; }
        public string TransactionNumber { get; }
        public PaymentType TransactionType { get; }
        public string HostNumber { get; }
    }

    /// <summary>
    /// Row for an expected earning; the date is optional.
    /// </summary>
    public class OwnerExpectedEarning
    {
        public OwnerExpectedEarning(ExpectedEarnings expectedEarnings)
        {
            Title = expectedEarnings.Title;
            Description = expectedEarnings.Description;
            Amount = DrarinoTransaction.FormatAmount(expectedEarnings.Amount);
            // No date gives a null string instead of a formatted default.
            TransactionDate = expectedEarnings.Date is null ? null : DrarinoTransaction.FormatDate(expectedEarnings.Date.Value);
            Status = expectedEarnings.Status;
            HostNumber = expectedEarnings.HostNumber;
            TransactionNumber = expectedEarnings.TransactionNumber;
        }

        public string Title { get; }
        public string Description { get; }
        public string Amount { get; }
        public string TransactionDate { get; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string PaymentStatus { get; set; }
        public int Status { get; }
        public string HostNumber { get; }
        public string TransactionNumber { get; }
    }

    /// <summary>
    /// Details for a credit note together with the current country.
    /// </summary>
    public class CreditNoteTransactionDetails
    {
        /// <summary>
        /// Accepts a null credit note: the text and formatted values stay null, but the current
        /// country is still read.
        /// </summary>
        public CreditNoteTransactionDetails(CreditNote creditNote)
        {
            Title = creditNote?.Title;
            Description = creditNote?.Description;
            // The null check covers both a null credit note and a missing date, so Value is read
            // only when both exist.
            CreditNoteDate = creditNote?.Date is null ? null : DrarinoTransaction.FormatDate(creditNote.Date.Value);
            Amount = creditNote is null ? null : DrarinoTransaction.FormatAmount(creditNote.Amount);
            // Reads the Country stored under its type name in the shared StateManager. A missing
            // item, or one of another type, leaves CurrentCountry null.
            CurrentCountry = Singleton<StateManager>.Instance.GetItem(nameof(Country)) as Country;
        }

        public string Title { get; }
        public string Description { get; }
        public string CreditNoteDate { get; }
        public string Amount { get; }
        public Country CurrentCountry { get; }
    }

    /// <summary>
    /// Details for a payment, with location and settlements flattened for display.
    /// </summary>
    public class PaymentTransactionDetails
    {
        public PaymentTransactionDetails(PaymentDetails paymentDetails)
        {
            // With null details every property stays null.
            if (paymentDetails is null)
            {
                return;
            }

            // A default DateTime is treated as no payment date and gives null.
            PaymentDate = paymentDetails.PaymentDate == default ? null : DrarinoTransaction.FormatDate(paymentDetails.PaymentDate);
            TerminalCode = paymentDetails.TerminalCode;
            // Joins the non-blank parts in area, city, country order. A blank area with city "C"
            // and country "K" gives "C, K", and all-blank parts give an empty string.
            Location = string.Join(", ", new[] { paymentDetails.Area, paymentDetails.City, paymentDetails.Country }.Where(part => !string.IsNullOrWhiteSpace(part)));
            Retailer = paymentDetails.Retailer;
            Amount = DrarinoTransaction.FormatAmount(paymentDetails.Amount);
            ReferenceNumber = paymentDetails.ReferenceNumber;
            // Each settlement becomes a pair of its number and formatted amount. A list of pairs
            // keeps repeated numbers, and a null settlements list leaves Settlements null rather
            // than empty.
            Settlements = paymentDetails.Settlements?
                .Select(settlement => new KeyValuePair<string, string>(settlement.Number, DrarinoTransaction.FormatAmount(settlement.SettledAmount)))
                .ToList();
        }

        public string PaymentDate { get; }
        public string TerminalCode { get; }
        public string Location { get; }
        public string Retailer { get; }
        public string Amount { get; }
        public string ReferenceNumber { get; }
        public List<KeyValuePair<string, string>> Settlements { get; }
    }
}
