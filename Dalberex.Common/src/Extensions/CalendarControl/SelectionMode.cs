namespace Dalberex.Common.Extensions.CalendarControl
{
    /// <summary>
    /// Single is 0, so an unset mode allows one pick. Values run 0 to 3 in listed order.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Single. Pick One Only.
        /// </summary>
        Single,
        /// <summary>
        /// Multi: Selection - Pick more than one.
        /// </summary>
        Multi,
        /// <summary>
        /// Range: Selection - Pick a start and an end.
        /// </summary>
        Range,
        /// <summary>
        /// Multiple Ranges: Selection - Pick Multiple Ranges like Book Calender Appointments.
        /// </summary>
        MultipleRange
    }
}
