namespace Dalberex.Common.Extensions.CalendarControl
{
    /// <summary>
    /// Specifies whether a date is 
    /// 1) plain (used to manipulate day of the week, day counter and week counter)
    /// 2) Month (the actual day, week and month, or a virtual week when used to manipulate year)
    /// 3) Year (represented by Real year and month), or a virtual week for an actual Month day
    /// </summary>
    public enum DateTypeEnum
    {
        /// <summary>
        /// Normal is 0, the default for any date type left unset.
        /// </summary>
        Normal,
        Month,
        Year
    }
}
