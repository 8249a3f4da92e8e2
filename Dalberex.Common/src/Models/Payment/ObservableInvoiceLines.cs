/*
 * Wraps each InvoiceLine in an ObservableInvoiceLine, keeping the input order, and returns the
 * results as a new list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalberex.Common.Models.Payment
{
    public static class ObservableInvoiceLines
    {
        #region Public Methods

        public static List<ObservableInvoiceLine> Map(IEnumerable<InvoiceLine> invoiceLines)
        {
            return invoiceLines.Select(line => new ObservableInvoiceLine(line))
                .ToList();
        }

        #endregion
    }
}
