/*
 * Lists accessory kinds; Bool, the third member with value 2, has no Description.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum AccessoryType
    {
        [Description("SystemDefined")]
        SystemDefined,
        [Description("UserDefined")]
        UserDefined,
        Bool
    }
}
