/*
 * Trip lifecycle states with explicit values 0 to 6, each Description spelled as its member name.
 * NotStarted is 0, so an unset TripStatus reads as NotStarted.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums.Booking
{
    public enum TripStatus
    {
        [Description("NotStarted")]
        NotStarted = 0,
        [Description("DriverInitiatedPickup")]
        DriverInitiatedPickup = 1,
        [Description("OwnerRejectedPickupInspection")]
        OwnerRejectedPickupInspection =2,
        [Description("Ongoing")]
        Ongoing =3,
        [Description("Completed")]
        Completed=4,
        [Description("Missed")]
        Missed =5,
        [Description("Cancelled")]
        Cancelled=6
    }
}
