/*
 * Reasons a booking expired. The second member's Description text is spelled differently from its
 * name.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum ExpiredBy
    {
        [Description("OwnerDidNotAcceptPendingRequest")]
        OwnerDidNotAcceptPendingRequest,
        [Description("DriverDidnotPaidAcceptedRequest")]
        DriverDidNotPayAcceptedRequest
    }
}
