using System;
using Dalberex.Modules.Vehicle.ViewModels.Region;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Regions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SetDatesRegion : ContentView, IDestructible, IDisposable
    {
        public SetDatesRegion()
        {
            BuildLayout();
        }

        /// <summary>
        /// LeftButton, HeaderLabel, RightButton and MainCalendar are assigned here, so they are
        /// null until the constructor has run.
        /// </summary>
        private void BuildLayout()
        {
            LeftButton = new ImageButton { BackgroundColor = Color.Transparent };
            HeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            RightButton = new ImageButton { BackgroundColor = Color.Transparent };

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { LeftButton, HeaderLabel, RightButton }
            };

            MainCalendar = new SfCalendar
            {
                SelectionMode = Syncfusion.SfCalendar.XForms.SelectionMode.RangeSelection
            };
            // Two-way, so a range picked on the calendar is written back to TripDates and a change
            // in the view model moves the selection.
            MainCalendar.SetBinding(SfCalendar.SelectedRangeProperty, nameof(SetDatesRegionViewModel.TripDates), BindingMode.TwoWay);

            // The paths are bound against this view's BindingContext, so the view model must
            // expose TripDates with StartDate and EndDate members.
            var startDate = CreateDateLayout("TripDates.StartDate");
            var endDate = CreateDateLayout("TripDates.EndDate");

            var dates = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { startDate, endDate }
            };

            var ScheduledTimeLabel = new Label();
            ScheduledTimeLabel.SetBinding(Label.TextProperty, nameof(SetDatesRegionViewModel.ScheduledTime));

            var ScheduledTimeLayout = new StackLayout { Children = { ScheduledTimeLabel } };
            // The block is hidden while ScheduledTime is null or empty, so no blank row is left
            // when there is no time to show.
            ScheduledTimeLayout.SetBinding(IsVisibleProperty, new Binding(nameof(SetDatesRegionViewModel.ScheduledTime), converter: new IsNotNullOrEmptyConverter()));

            var HighSeasonAdviceLabel = new Label();
            HighSeasonAdviceLabel.SetBinding(Label.TextProperty, nameof(SetDatesRegionViewModel.HighSeasonAdvice));

            var HighSeasonAdviceLayout = new StackLayout { Children = { HighSeasonAdviceLabel } };
            // As with the scheduled time, the notice only takes space when HighSeasonAdvice has
            // text.
            HighSeasonAdviceLayout.SetBinding(IsVisibleProperty, new Binding(nameof(SetDatesRegionViewModel.HighSeasonAdvice), converter: new IsNotNullOrEmptyConverter()));

            Content = new StackLayout
            {
                Children =
                {
                    header,
                    MainCalendar,
                    dates,
                    ScheduledTimeLayout,
                    HighSeasonAdviceLayout
                }
            };
        }

        private static StackLayout CreateDateLayout(string path)
        {
            var dayLabel = new Label();
            // The three labels share one path and differ only by format, so one date shows as day
            // number, month name and weekday name.
            dayLabel.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:dd}"));

            var monthLabel = new Label();
            monthLabel.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:MMMM}"));

            var weekDayLabel = new Label();
            weekDayLabel.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:dddd}"));

            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { dayLabel, monthLabel, weekDayLabel }
            };
        }
    }
}
