// Stand-in for Syncfusion.SfCalendar.XForms: the calendar enums and the month change arguments.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Lacks the library's SingleSelection member.
    /// </summary>
    public enum SelectionMode
    {
        MultiSelection,
        RangeSelection
    }

    public enum ViewMode
    {
        MonthView
    }

    public enum BlackoutDatesViewMode
    {
        Normal
    }

    public enum SelectionShape
    {
        Circle
    }

    public class MonthChangedEventArgs : EventArgs
    {
        public MonthChangedEventArgs(DateTime previousValue, DateTime currentValue)
        {
            PreviousValue = previousValue;
            CurrentValue = currentValue;
        }

        public DateTime PreviousValue { get; }

        public DateTime CurrentValue { get; }
    }
}
