/*
 * Vehicle review states 0 to 3: Pending, Verified, Rejected, Resubmitted.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum VehicleStatus
    {
        [Description("Pending")]
        Pending,
        [Description("Verified")]
        Verified,
        [Description("Rejected")]
        Rejected,
        [Description("Resubmitted")]
        Resubmitted
    }
}
