/*
 * Trip states numbered 0 to 9 in declaration order. The first eight carry a Description, while
 * Confirmed (8) and Expired (9) have none.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum TripStatus
    {
        [Description("NotStarted")]
        NotStarted,
        [Description("DriverInitiatedPickup")]
        DriverInitiatedPickup,
        [Description("OwnerRejectedPickupInspection")]
        OwnerRejectedPickupInspection,
        /// <summary>
        /// Ongoing is 3, after the two pickup-related states.
        /// </summary>
        [Description("Ongoing")]
        Ongoing,
        [Description("Completed")]
        Completed,
        [Description("Missed")]
        Missed,
        [Description("Cancelled")]
        Cancelled,
        [Description("OwnerRequestedRetryPickupInspection")]
        OwnerRequestedRetryPickupInspection,
        Confirmed,
        Expired
    }
}
