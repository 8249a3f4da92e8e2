/*
 * Overall user status. Only NotSubmitted is numbered (0), and the rest follow as 1 to 6. Each
 * Description gives display text, with NotSubmitted written "Not Submitted".
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums.Helpers
{
    public enum UserOverallStatus
    {
        [Description("Not Submitted")]
        NotSubmitted = 0,
        [Description("Submitted")]
        Submitted,
        [Description("Verified")]
        Verified,
        [Description("Rejected")]
        Rejected,
        [Description("Expired")]
        Expired,
        [Description("Resubmitted")]
        Resubmitted,
        [Description("Suspended")]
        Suspended
    }
}
