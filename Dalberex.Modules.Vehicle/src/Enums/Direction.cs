/*
 * Sort direction; Desc is 0, so it is the default value of the type.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum Direction
    {
        [Description("Desc")]
        Desc = 0,
        [Description("Asc")]
        Asc = 1
    }
}
