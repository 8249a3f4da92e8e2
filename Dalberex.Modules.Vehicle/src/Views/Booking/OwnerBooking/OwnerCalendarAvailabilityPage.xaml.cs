/*
 * Shows a calendar whose header label tracks the displayed month, with left and right buttons
 * stepping through months; each time the page appears it sets the date range and attaches the
 * month-change handler.
 */
using System;
using System.Globalization;
using Core.FE.XAM.Utilities;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    public sealed partial class OwnerCalendarAvailabilityPage : ContentPage
    {
        public OwnerCalendarAvailabilityPage() => InitializeComponent();

        private void MainCalendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            var monthNames = CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
            // Month runs 1 to 12 while the names array is zero-based, so March picks index 2.
            var monthName = monthNames[e.CurrentValue.Month - 1];

            HeaderLabel.Text = string.Format("{0} {1:D0}", monthName, e.CurrentValue.Year)
                .ConvertToCurrentCulture();
        }

        private void LeftButton_Clicked(object sender, EventArgs e)
        {
            MainCalendar.Backward();
        }

        private void RightButton_Clicked(object sender, EventArgs e)
        {
            MainCalendar.Forward();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subtracting the day of month gives the previous month's last day, e.g. 15 March
            // gives 28 or 29 February.
            MainCalendar.MinDate = DateTime.Today.AddDays(0 - DateTime.Today.Day);
            MainCalendar.MaxDate = MainCalendar.MinDate.AddYears(1);

            // Detached on disappearing, so repeated appearances don't stack handlers.
            MainCalendar.MonthChanged += MainCalendar_MonthChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MainCalendar.MonthChanged -= MainCalendar_MonthChanged;
        }
    }
}
