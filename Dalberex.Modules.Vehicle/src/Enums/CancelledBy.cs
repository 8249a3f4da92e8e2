/*
 * Who or what cancelled a booking, numbered 0 to 5; Expired, the last, is the only member without
 * a Description.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum CancelledBy
    {
        [Description("Owner")]
        Owner,
        [Description("Driver")]
        Driver,
        [Description("Admin")]
        Admin,
        [Description("AutoByAnotherBookingFromDriverAccepted")]
        AutoByAnotherBookingFromDriverAccepted,
        [Description("AutoByAnotherBookingToOwnerAccepted")]
        AutoByAnotherBookingToOwnerAccepted,
        Expired
    }
}
