/*
 * Payment direction: Payable 0, Receivable 1, Offline 2; only Offline has no Description.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums.Payment
{
    public enum PaymentMode
    {
        [Description("Payable")]
        Payable,
        [Description("Receivable")]
        Receivable,
        Offline
    }
}
