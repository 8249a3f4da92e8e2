/*
 * License verification states 0 to 5 in declaration order, from NotVerified through Resubmitted,
 * each with a Description matching its name.
 */
using System.ComponentModel;
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum LicenseVerification
    {
        [Description("NotVerified")]
        NotVerified,
        [Description("Submitted")]
        Submitted,
        [Description("Verified")]
        Verified,
        [Description("Rejected")]
        Rejected,
        [Description("Expired")]
        Expired,
        [Description("Resubmitted")]
        Resubmitted
    }    
}
