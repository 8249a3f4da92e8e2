/*
 * Plain container pairing invoice lines with a net total and invoice number; NetTotal is set on
 * its own, not summed from Lines.
 */
namespace Dalberex.Common.Models.Payment.BookingInvoice
{
    using System.Collections.Generic;

    public class InvoiceLineItems
    {
        public List<InvoiceLine> Lines { get; set; }
        public decimal NetTotal { get; set; }
        public string InvoiceNumber { get; set; }
    }
}
