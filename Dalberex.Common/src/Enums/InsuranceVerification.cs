/*
 * Insurance verification states 0 to 7. Only 0 to 5 carry a Description, so VerifiedNotInsured and
 * Requested have no description attribute to read.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum InsuranceVerification
    {
        [Description("NotSubmitted")]
        NotSubmitted =0,
        [Description("Submitted")]
        Submitted =1,
        [Description("Verified")]
        Verified =2,
        [Description("Rejected")]
        Rejected =3,
        [Description("Expired")]
        Expired =4,
        [Description("Resubmitted")]
        Resubmitted=5,
        VerifiedNotInsured=6,
        Requested=7
    }
}
