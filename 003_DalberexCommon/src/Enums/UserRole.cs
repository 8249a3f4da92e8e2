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

        [Description("UberDriver")]
        Driver = 1,

        [Description("Guest")]
        Guest = 2,

        [Description("GuestOwner")]
        GuestOwner = 3
    }
}
