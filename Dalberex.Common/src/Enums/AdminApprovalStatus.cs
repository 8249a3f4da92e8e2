/*
 * Admin approval states, numbered 0 to 4; None is the default value.
 */
namespace Dalberex.Common.Enums
{
    public enum AdminApprovalStatus
    {
        None,
        Pending,
        Approved,
        Rejected,
        Escalated,
    }
}
