/*
 * Whether a rejection entry is SystemDefined (0) or UserDefined (1).
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum RejectionType
    {
        [Description("SystemDefined")]
        SystemDefined,
        [Description("UserDefined")]
        UserDefined
    }
}
