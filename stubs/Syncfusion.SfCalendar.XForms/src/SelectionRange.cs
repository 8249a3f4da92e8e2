// Stand-in for Syncfusion.SfCalendar.XForms: SelectionRange, a start and end date.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    public class SelectionRange
    {
        public SelectionRange(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
