// Stand-in for Syncfusion.SfCalendar.XForms: SfCalendar; days of the shown month are tappable labels named yyyy-MM-dd.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty SelectedDatesProperty =
            BindableProperty.Create(nameof(SelectedDates), typeof(List<DateTime>), typeof(SfCalendar), null, BindingMode.TwoWay, propertyChanged: OnSelectionChanged);

        public static readonly BindableProperty SelectedRangeProperty =
            BindableProperty.Create(nameof(SelectedRange), typeof(SelectionRange), typeof(SfCalendar), null, BindingMode.TwoWay, propertyChanged: OnSelectionChanged);

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfCalendar), SelectionMode.MultiSelection);

        /// <summary>
        /// ViewMode, ShowYearView and ShowNavigationButtons are only stored in this stub: it never
        /// leaves the month view, has no year view and draws no navigation buttons, unlike
        /// Syncfusion's calendar, which acts on them.
        /// </summary>
        public static readonly BindableProperty ViewModeProperty =
            BindableProperty.Create(nameof(ViewMode), typeof(ViewMode), typeof(SfCalendar), ViewMode.MonthView);

        public static readonly BindableProperty ShowYearViewProperty =
            BindableProperty.Create(nameof(ShowYearView), typeof(bool), typeof(SfCalendar), true);

        public static readonly BindableProperty ShowNavigationButtonsProperty =
            BindableProperty.Create(nameof(ShowNavigationButtons), typeof(bool), typeof(SfCalendar), false);

        public static readonly BindableProperty ShowHeaderProperty =
            BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfCalendar), true, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderViewProperty =
            BindableProperty.Create(nameof(HeaderView), typeof(View), typeof(SfCalendar), propertyChanged: OnHeaderChanged);

        /// <summary>
        /// MonthViewSettings is never read in this stub, so its colours and fonts change nothing,
        /// unlike Syncfusion, which styles the month cells with it.
        /// </summary>
        public static readonly BindableProperty MonthViewSettingsProperty =
            BindableProperty.Create(nameof(MonthViewSettings), typeof(MonthViewSettings), typeof(SfCalendar),
                defaultValueCreator: bindable => new MonthViewSettings());

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(SfCalendar), DateTime.Today, propertyChanged: OnDisplayDateChanged);

        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(SfCalendar), DateTime.MinValue, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty MaxDateProperty =
            BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(SfCalendar), DateTime.MaxValue, propertyChanged: OnRangeChanged);

        private readonly ContentView _headerHost = new ContentView();
        private readonly Grid _days = new Grid();
        private DateTime? _rangeStart;
        private Page _page;
        private bool _monthShown;

        public SfCalendar()
        {
            Content = new StackLayout { Spacing = 0, Children = { _headerHost, _days } };
            BuildDays();
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public List<DateTime> SelectedDates
        {
            get => (List<DateTime>)GetValue(SelectedDatesProperty);
            set => SetValue(SelectedDatesProperty, value);
        }

        public SelectionRange SelectedRange
        {
            get => (SelectionRange)GetValue(SelectedRangeProperty);
            set => SetValue(SelectedRangeProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ViewMode ViewMode
        {
            get => (ViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public bool ShowYearView
        {
            get => (bool)GetValue(ShowYearViewProperty);
            set => SetValue(ShowYearViewProperty, value);
        }

        public bool ShowNavigationButtons
        {
            get => (bool)GetValue(ShowNavigationButtonsProperty);
            set => SetValue(ShowNavigationButtonsProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public View HeaderView
        {
            get => (View)GetValue(HeaderViewProperty);
            set => SetValue(HeaderViewProperty, value);
        }

        public MonthViewSettings MonthViewSettings
        {
            get => (MonthViewSettings)GetValue(MonthViewSettingsProperty);
            set => SetValue(MonthViewSettingsProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        /// <summary>
        /// BlackoutDatesViewMode, ShowLeadingAndTrailingDays, EnableSwiping and
        /// NavigateToMonthOnInActiveDatesSelection are only stored: this stub shows no days of
        /// other months and has no swiping, unlike Syncfusion, which acts on these settings.
        /// </summary>
        public BlackoutDatesViewMode BlackoutDatesViewMode { get; set; }

        public int FirstDayofWeek { get; set; }

        public bool ShowLeadingAndTrailingDays { get; set; }

        public bool EnableDatesInPast { get; set; } = true;

        public bool EnableSwiping { get; set; } = true;

        public bool NavigateToMonthOnInActiveDatesSelection { get; set; }

        public void Forward()
        {
            var next = FirstOfMonth(DisplayDate).AddMonths(1);
            if (next <= MaxDate.Date)
            {
                DisplayDate = next;
            }
        }

        public void Backward()
        {
            var previous = FirstOfMonth(DisplayDate).AddMonths(-1);
            if (previous.AddMonths(1) > MinDate.Date)
            {
                DisplayDate = previous;
            }
        }

        public bool SelectDate(DateTime date)
        {
            date = date.Date;
            if (!IsSelectable(date))
            {
                return false;
            }

            if (SelectionMode == SelectionMode.RangeSelection)
            {
                if (_rangeStart is DateTime start)
                {
                    _rangeStart = null;
                    SelectedRange = date < start ? new SelectionRange(date, start) : new SelectionRange(start, date);
                }
                else
                {
                    _rangeStart = date;
                    SelectedRange = new SelectionRange(date, date);
                }
            }
            else
            {
                // Every mode other than RangeSelection toggles a date in or out of the list, so
                // SingleSelection builds up several dates in this stub, unlike Syncfusion, where
                // it keeps one.
                var dates = SelectedDates?.ToList() ?? new List<DateTime>();
                if (dates.RemoveAll(selected => selected.Date == date) == 0)
                {
                    dates.Add(date);
                }

                SelectedDates = dates;
            }

            return true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            WatchPage(this, null);
        }

        private bool IsSelectable(DateTime date) =>
            date >= MinDate.Date && date <= MaxDate.Date && (EnableDatesInPast || date >= DateTime.Today);

        private bool IsSelected(DateTime date) =>
            SelectionMode == SelectionMode.RangeSelection
                ? SelectedRange != null && date >= SelectedRange.StartDate.Date && date <= SelectedRange.EndDate.Date
                : SelectedDates?.Any(selected => selected.Date == date) == true;

        private void WatchPage(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e != null && e.PropertyName != nameof(Parent))
            {
                return;
            }

            Element top = this;
            while (top.Parent != null && !(top is Page))
            {
                top = top.Parent;
            }

            if (top is Page page)
            {
                if (_page != null)
                {
                    _page.Appearing -= OnPageAppearing;
                }

                _page = page;
                _page.Appearing += OnPageAppearing;
            }
            else if (top != this)
            {
                top.PropertyChanged -= WatchPage;
                top.PropertyChanged += WatchPage;
            }
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            if (!_monthShown)
            {
                _monthShown = true;
                MonthChanged?.Invoke(this, new MonthChangedEventArgs(DisplayDate, DisplayDate));
            }
        }

        /// <summary>
        /// Only the days of the shown month are laid out, with no weekday header, and a selected
        /// day is marked by brackets in its text rather than by colour, unlike Syncfusion's drawn
        /// month cells.
        /// </summary>
        private void BuildDays()
        {
            _days.Children.Clear();
            var first = FirstOfMonth(DisplayDate);
            var offset = ((int)first.DayOfWeek - FirstDayofWeek + 7) % 7;
            for (var day = 0; day < DateTime.DaysInMonth(first.Year, first.Month); day++)
            {
                var date = first.AddDays(day);
                var label = new Label
                {
                    StyleId = date.ToString("yyyy-MM-dd"),
                    Text = IsSelected(date) ? $"[{date.Day}]" : date.Day.ToString(),
                    IsEnabled = IsSelectable(date)
                };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => SelectDate(date);
                label.GestureRecognizers.Add(tap);
                _days.Children.Add(label, (offset + day) % 7, (offset + day) / 7);
            }
        }

        private static DateTime FirstOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        private static void OnSelectionChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((SfCalendar)bindable).BuildDays();

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((SfCalendar)bindable).BuildDays();

        private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (SfCalendar)bindable;
            calendar._headerHost.Content = calendar.ShowHeader ? calendar.HeaderView : null;
        }

        private static void OnDisplayDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (SfCalendar)bindable;
            var previous = (DateTime)oldValue;
            var current = (DateTime)newValue;
            calendar.BuildDays();
            if (previous.Year != current.Year || previous.Month != current.Month)
            {
                calendar._monthShown = true;
                calendar.MonthChanged?.Invoke(calendar, new MonthChangedEventArgs(previous, current));
            }
        }
    }
}
