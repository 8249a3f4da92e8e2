using System;

namespace Dalberex.Common.Extensions.CalendarControl
{
    /// <summary>
    /// Carries the date picked in the calendar; DateTime stays DateTime.MinValue until set.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeEventArgs"/>
        /// </summary>
        public DateTimeEventArgs()
        {

        }

        /// <summary>
        /// Date Time
        /// </summary>
        public DateTime DateTime { get; set; }
    }
}
