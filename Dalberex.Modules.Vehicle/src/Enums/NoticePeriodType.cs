/*
 * The Description holds a day count, not the ordinal: AtLeastThreeDays is 2 but its Description is
 * "3".
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum NoticePeriodType
    {
        [Description("0")]
        SameDay,
        [Description("1")]
        AtLeastOneDay,
        [Description("3")]
        AtLeastThreeDays
    }
}
