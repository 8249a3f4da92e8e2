// Stand-in for Syncfusion.SfCalendar.XForms: MonthViewSettings, the month view's look (nothing is drawn).
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class MonthViewSettings : BindableObject
    {
        public static readonly BindableProperty CurrentMonthTextColorProperty =
            BindableProperty.Create(nameof(CurrentMonthTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty PreviousMonthTextColorProperty =
            BindableProperty.Create(nameof(PreviousMonthTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty DateSelectionColorProperty =
            BindableProperty.Create(nameof(DateSelectionColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty SelectedDayTextColorProperty =
            BindableProperty.Create(nameof(SelectedDayTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty TodayTextColorProperty =
            BindableProperty.Create(nameof(TodayTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty TodayBorderColorProperty =
            BindableProperty.Create(nameof(TodayBorderColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty TodaySelectionTextColorProperty =
            BindableProperty.Create(nameof(TodaySelectionTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty TodaySelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(TodaySelectionBackgroundColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty DayHeaderTextColorProperty =
            BindableProperty.Create(nameof(DayHeaderTextColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty DayHeaderFormatProperty =
            BindableProperty.Create(nameof(DayHeaderFormat), typeof(string), typeof(MonthViewSettings), "EEEEEE");

        public static readonly BindableProperty DayHeaderFontFamilyProperty =
            BindableProperty.Create(nameof(DayHeaderFontFamily), typeof(string), typeof(MonthViewSettings), null);

        public static readonly BindableProperty DayHeaderFontAttributesProperty =
            BindableProperty.Create(nameof(DayHeaderFontAttributes), typeof(FontAttributes), typeof(MonthViewSettings), FontAttributes.None);

        public static readonly BindableProperty DayHeaderFontSizeProperty =
            BindableProperty.Create(nameof(DayHeaderFontSize), typeof(double), typeof(MonthViewSettings), 12d);

        public static readonly BindableProperty DayFontSizeProperty =
            BindableProperty.Create(nameof(DayFontSize), typeof(double), typeof(MonthViewSettings), 12d);

        public static readonly BindableProperty DayCellFontFamilyProperty =
            BindableProperty.Create(nameof(DayCellFontFamily), typeof(string), typeof(MonthViewSettings), null);

        public static readonly BindableProperty SelectionShapeProperty =
            BindableProperty.Create(nameof(SelectionShape), typeof(SelectionShape), typeof(MonthViewSettings), SelectionShape.Circle);

        public static readonly BindableProperty SelectionRadiusProperty =
            BindableProperty.Create(nameof(SelectionRadius), typeof(double), typeof(MonthViewSettings), -1d);

        public Color CurrentMonthTextColor
        {
            get => (Color)GetValue(CurrentMonthTextColorProperty);
            set => SetValue(CurrentMonthTextColorProperty, value);
        }

        public Color PreviousMonthTextColor
        {
            get => (Color)GetValue(PreviousMonthTextColorProperty);
            set => SetValue(PreviousMonthTextColorProperty, value);
        }

        public Color DisabledTextColor
        {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        public Color DateSelectionColor
        {
            get => (Color)GetValue(DateSelectionColorProperty);
            set => SetValue(DateSelectionColorProperty, value);
        }

        public Color SelectedDayTextColor
        {
            get => (Color)GetValue(SelectedDayTextColorProperty);
            set => SetValue(SelectedDayTextColorProperty, value);
        }

        public Color TodayTextColor
        {
            get => (Color)GetValue(TodayTextColorProperty);
            set => SetValue(TodayTextColorProperty, value);
        }

        public Color TodayBorderColor
        {
            get => (Color)GetValue(TodayBorderColorProperty);
            set => SetValue(TodayBorderColorProperty, value);
        }

        public Color TodaySelectionTextColor
        {
            get => (Color)GetValue(TodaySelectionTextColorProperty);
            set => SetValue(TodaySelectionTextColorProperty, value);
        }

        public Color TodaySelectionBackgroundColor
        {
            get => (Color)GetValue(TodaySelectionBackgroundColorProperty);
            set => SetValue(TodaySelectionBackgroundColorProperty, value);
        }

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        public Color DayHeaderTextColor
        {
            get => (Color)GetValue(DayHeaderTextColorProperty);
            set => SetValue(DayHeaderTextColorProperty, value);
        }

        public string DayHeaderFormat
        {
            get => (string)GetValue(DayHeaderFormatProperty);
            set => SetValue(DayHeaderFormatProperty, value);
        }

        public string DayHeaderFontFamily
        {
            get => (string)GetValue(DayHeaderFontFamilyProperty);
            set => SetValue(DayHeaderFontFamilyProperty, value);
        }

        public FontAttributes DayHeaderFontAttributes
        {
            get => (FontAttributes)GetValue(DayHeaderFontAttributesProperty);
            set => SetValue(DayHeaderFontAttributesProperty, value);
        }

        public double DayHeaderFontSize
        {
            get => (double)GetValue(DayHeaderFontSizeProperty);
            set => SetValue(DayHeaderFontSizeProperty, value);
        }

        public double DayFontSize
        {
            get => (double)GetValue(DayFontSizeProperty);
            set => SetValue(DayFontSizeProperty, value);
        }

        public string DayCellFontFamily
        {
            get => (string)GetValue(DayCellFontFamilyProperty);
            set => SetValue(DayCellFontFamilyProperty, value);
        }

        public SelectionShape SelectionShape
        {
            get => (SelectionShape)GetValue(SelectionShapeProperty);
            set => SetValue(SelectionShapeProperty, value);
        }

        public double SelectionRadius
        {
            get => (double)GetValue(SelectionRadiusProperty);
            set => SetValue(SelectionRadiusProperty, value);
        }
    }
}
