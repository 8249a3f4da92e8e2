/*
 * Plain data shapes for payment figures: expected earnings tied to a host, transaction and
 * vehicle, and credit notes; both carry a decimal amount and an optional date and hold no
 * behaviour.
 */
using System;

namespace Dalberex.Common.Models.Payment
{
    public class ExpectedEarnings
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public DateTime? Date { get; set; }
        public int Status { get; set; }
        public string HostNumber { get; set; }
        public string TransactionNumber { get; set; }
        public string VehicleCode { get; set; }
        public string VehicleName { get; set; }
    }

    public class CreditNote
    {
        public string CreditNoteNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public DateTime? Date { get; set; }
    }
}
