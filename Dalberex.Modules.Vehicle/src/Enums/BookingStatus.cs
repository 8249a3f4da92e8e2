/*
 * Booking states numbered 0 to 10 in declaration order. Only Pending through Expired carry a
 * Description, so BookingModifiedAndConfirmed (6) and the members after it have none.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum BookingStatus
    {
        [Description("Pending")]
        Pending,
        [Description("Accepted")]
        Accepted,
        [Description("Rejected")]
        Rejected,
        [Description("Confirmed")]
        Confirmed,
        [Description("Cancelled")]
        Cancelled,
        [Description("Expired")]
        Expired,
        BookingModifiedAndConfirmed,
        PendingPayment,
        Finished,
        Started,
        Incoming
    }
}
