// Stand-in for Syncfusion.SfCalendar.XForms: SelectionRange, a start and end date.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Syncfusion.SfCalendar.XForms
{
    public class SelectionRange : INotifyPropertyChanged
    {
        private DateTime _startDate;
        private DateTime _endDate;

        public SelectionRange()
        {
        }

        public SelectionRange(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate;
            _endDate = endDate;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime StartDate
        {
            get => _startDate;
            set => Set(ref _startDate, value);
        }

        public DateTime EndDate
        {
            get => _endDate;
            set => Set(ref _endDate, value);
        }

        private void Set(ref DateTime field, DateTime value, [CallerMemberName] string propertyName = null)
        {
            if (field != value)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
