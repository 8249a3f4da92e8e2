/*
 * Verification states with explicit values 0 to 11, so reordering members keeps the stored
 * numbers. Only NotSubmitted through Resubmitted (0 to 5) carry a Description, and NotSubmitted's
 * is written "Not Submitted". Initial through GeneratingDocument (6 to 11) have none.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum VerificationStatus
    {
        [Description("Not Submitted")]
        NotSubmitted = 0,
        [Description("Submitted")]
        Submitted = 1,
        [Description("Verified")]
        Verified = 2,
        [Description("Rejected")]
        Rejected = 3,
        [Description("Expired")]
        Expired = 4,
        [Description("Resubmitted")]
        Resubmitted = 5,
        Initial = 6,
        Requested = 7,
        Assigned = 8,
        PendingResults = 9,
        Closed = 10,
        GeneratingDocument = 11
    }
}
