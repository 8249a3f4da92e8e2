/*
 * User roles. None is -1, so the default value 0 is Driver, not None. Only values 0 to 2 carry a
 * Description.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum DomainUserRole
    {
        [Description("Driver")]
        Driver = 0,
        [Description("CarOwner")]
        CarOwner = 1,
        [Description("Both")]
        Both = 2,
        None = -1,
        User = 3,
        Guest = 4
    }
}
