/*
 * Schedule choices 0 to 3, from Always to Custom, each with a Description matching its name.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum ScheduleType
    {
        [Description("Always")]
        Always,
        [Description("WorkingDays")]
        WorkingDays,
        [Description("Weekends")]
        Weekends,
        [Description("Custom")]
        Custom
    }
}
