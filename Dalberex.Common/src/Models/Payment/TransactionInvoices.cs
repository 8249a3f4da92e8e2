/*
 * Groups invoice details with an optional total and reports whether the payment failed for any
 * invoice.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalberex.Common.Models.Payment
{
    public sealed class TransactionInvoices
    {
        #region Properties

        public List<InvoiceDetails> InvoicesDetails { get; set; }

        public decimal? Total { get; set; }

        #endregion

        #region Public Methods

        public bool IsPaymentFailed()
        {
            // Returns false for a null or empty list, because the null-conditional count
            // comparison is then false and Any is never reached.
            return InvoicesDetails?.Count > 0 && InvoicesDetails.Any(invoiceDetail => invoiceDetail.IsPaymentFailed());
        }

        #endregion
    }
}
