/*
 * Defines user roles with explicit numbers, None being -1, and Description strings that mostly
 * match the member names.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    /// <summary>
    /// CarOwner is 0 here, whereas Driver is 0 in DomainUserRole.
    /// </summary>
    public enum UserRole
    {
        [Description("CarOwner")]
        CarOwner = 0,

        /// <summary>
        /// Driver's Description is not its member name, so matching by Description and matching by
        /// name give different strings.
        /// </summary>
        [Description("UberDriver")]
        Driver = 1,

        [Description("Guest")]
        Guest = 2,

        [Description("GuestOwner")]
        GuestOwner = 3,
        [Description("None")]
        None = -1,
        [Description("Both")]
        Both = 4,
        [Description("Admin")]
        Admin = 5,
        [Description("CustomerCare")]
        CustomerCare = 6,
        [Description("Company")]
        Company = 7,
        [Description("PartnerAdmin")]
        PartnerAdmin = 8,
        [Description("Receptionist")]
        Receptionist = 9,
        [Description("Accountant")]
        Accountant = 10,
        /// <summary>
        /// Values skip 12 and 13, and the members from here on have no Description.
        /// </summary>
        DriverProxy = 11,
        GuestMode = 14,
        BothViaOwner = 15,
        EmailNotVerified = 16
    }
}
