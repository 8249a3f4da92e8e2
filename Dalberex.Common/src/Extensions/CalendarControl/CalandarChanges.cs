using System;

namespace Dalberex.Common.Extensions.CalendarControl
{
    /// <summary>
    /// Flag so the changes coming from CalendarHelper can be determind
    /// </summary>
    [Flags]
    public enum CalandarChanges
    {
        /// <summary>
        /// Bit flags 1, 2 and 4; All is 7, their union.
        /// </summary>
        MaxMin = 1,
        StartDate = 2,
        StartDay = 4,
        All = 7
    }
}
