/*
 * Builds the trip date-range picker in code. It has a header with the start and end dates, a
 * Syncfusion range calendar with its own month header, and two notice labels. The calendar's
 * SelectedRange is bound two-way to TripDates, and the date labels read TripDates.StartDate and
 * TripDates.EndDate through one shared formatting converter, so choosing a range refreshes the
 * labels. The four named controls are registered in the view's name scope, and CalendarBehavior is
 * attached after Content is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Core.FE.XAM.Converters;
using Dalberex.Modules.Vehicle.Behaviors;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Region;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TranslateInputExtension = Core.FE.XAM.Extensions.Markup.TranslateInputExtension;

namespace Dalberex.Modules.Vehicle.Views.Regions
{
    using View = Xamarin.Forms.View;
    [SuppressMessage("ReSharper", "RedundantBoolCompare")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SetDatesRegion : ContentView, IDestructible, IDisposable
    {
        private static readonly Color DarkTextColor = Color.FromRgb(57, 57, 57);
        private static readonly Color DayTextColor = Color.FromRgb(226, 12, 12);
        private static readonly Color ArrowColor = Color.FromRgb(239, 31, 31);
        private static readonly Color SelectionColor = Color.FromRgb(145, 47, 229);
        private static readonly Color NoticeTextColor = Color.FromRgb(5, 5, 5);

        /// <summary>
        /// These fields are filled only by InitializeComponent and stay null until it runs.
        /// </summary>
        private SfCalendar MainCalendar;
        private ImageButton LeftButton;
        private Label HeaderLabel;
        private ImageButton RightButton;

        /// <summary>
        /// The finalizer also calls Destroy, so Destroy may run twice and must tolerate that.
        /// </summary>
        ~SetDatesRegion() => this.Destroy();

        /// <summary>
        /// The date grid mirrors start and end. The start day number spans rows 1–2 in column 0,
        /// its month-year text sits at row 1, column 1, and its day name at row 2, column 1. The
        /// end date uses columns 3–4, and the arrow fills the star column 2 between them. The
        /// header controls are created before the calendar because the calendar takes headerGrid as
        /// its HeaderView. The calendar's selection radius is 12 on Android and 10 elsewhere.
        /// </summary>
        private void InitializeComponent()
        {
            var dateTimeFormatterConverter = new DateTimeFormatterConverter();
            var isNotNullOrEmptyBoolConverter = new IsNotNullOrEmptyBoolConverter();

            this.Resources = new ResourceDictionary
            {
                { "DateTimeFormatterConverter", dateTimeFormatterConverter },
                { "IsNotNullOrEmptyBoolConverter", isNotNullOrEmptyBoolConverter }
            };
            this.Padding = new Thickness(0);

            var datesGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(30, 0),
                RowSpacing = 0,
                ColumnSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            datesGrid.Children.Add(Place(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("startDate"),
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 13
            }, row: 0, column: 0, columnSpan: 2));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DayTextColor,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 37
            }, Label.TextProperty, DateBinding("TripDates.StartDate", dateTimeFormatterConverter, "ryderStartDayFormat", "--")),
                row: 1, column: 0, rowSpan: 2));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 15
            }, Label.TextProperty, DateBinding("TripDates.StartDate", dateTimeFormatterConverter, "ryderStartDayMonthYearFormat", "----- ----")),
                row: 1, column: 1));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 10
            }, Label.TextProperty, DateBinding("TripDates.StartDate", dateTimeFormatterConverter, "ryderStartDayNameFormat", "------")),
                row: 2, column: 1));

            datesGrid.Children.Add(Place(new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Glyph = TranslateInput("\uF178", "\uF177"),
                    Size = 27,
                    Color = ArrowColor
                }
            }, row: 1, column: 2, rowSpan: 2));

            datesGrid.Children.Add(Place(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("endDate"),
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 13
            }, row: 0, column: 3, columnSpan: 2));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DayTextColor,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 37
            }, Label.TextProperty, DateBinding("TripDates.EndDate", dateTimeFormatterConverter, "ryderStartDayFormat", "--")),
                row: 1, column: 3, rowSpan: 2));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 15
            }, Label.TextProperty, DateBinding("TripDates.EndDate", dateTimeFormatterConverter, "ryderStartDayMonthYearFormat", "----- ----")),
                row: 1, column: 4));

            datesGrid.Children.Add(Place(Bind(new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DarkTextColor,
                FontFamily = "CircularStdBold",
                FontSize = 10
            }, Label.TextProperty, DateBinding("TripDates.EndDate", dateTimeFormatterConverter, "ryderStartDayNameFormat", "------")),
                row: 2, column: 4));

            this.LeftButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Source = new FontImageSource
                {
                    FontFamily = "FA-S",
                    Glyph = TranslateInput("←", "→"),
                    Size = 15,
                    Color = Color.Black
                }
            };

            this.HeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 21
            };

            this.RightButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Source = new FontImageSource
                {
                    FontFamily = "FA-S",
                    Glyph = TranslateInput("→", "←"),
                    Size = 15,
                    Color = Color.Black
                }
            };

            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(25, 0, 25, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            headerGrid.Children.Add(Place(this.LeftButton, row: 0, column: 0));
            headerGrid.Children.Add(Place(this.HeaderLabel, row: 0, column: 1));
            headerGrid.Children.Add(Place(this.RightButton, row: 0, column: 2));

            this.MainCalendar = new SfCalendar
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                SelectionMode = Syncfusion.SfCalendar.XForms.SelectionMode.RangeSelection,
                BlackoutDatesViewMode = BlackoutDatesViewMode.Normal,
                ViewMode = ViewMode.MonthView,
                FirstDayofWeek = 0,
                ShowLeadingAndTrailingDays = true,
                EnableDatesInPast = false,
                EnableSwiping = true,
                ShowNavigationButtons = false,
                ShowYearView = false,
                ShowHeader = true,
                NavigateToMonthOnInActiveDatesSelection = true,
                HeaderView = headerGrid,
                MonthViewSettings = new MonthViewSettings
                {
                    DayHeaderTextColor = AppResource<Color>("AppSilver"),
                    DayHeaderFontFamily = "CircularStdBold",
                    DayHeaderFontAttributes = FontAttributes.Bold,
                    DayHeaderFontSize = 13,
                    DayHeaderFormat = "EEE",
                    DayFontSize = 14,
                    TodayBorderColor = Color.Transparent,
                    TodayTextColor = AppResource<Color>("PrimaryColor"),
                    DateSelectionColor = SelectionColor,
                    SelectedDayTextColor = Color.White,
                    DayCellFontFamily = "CircularStdMedium",
                    SelectionShape = SelectionShape.Circle,
                    SelectionRadius = Device.RuntimePlatform == Device.Android ? 12 : 10,
                    DisabledTextColor = Color.LightGray,
                    PreviousMonthTextColor = Color.Black
                }
            };
            this.MainCalendar.SetBinding(SfCalendar.SelectedRangeProperty, new Binding("TripDates", BindingMode.TwoWay));

            var noticesGrid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                RowSpacing = 10,
                ColumnSpacing = 34,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            noticesGrid.Children.Add(Place(CreateNoticeLabel("ScheduledTime", isNotNullOrEmptyBoolConverter), row: 2, column: 0, columnSpan: 2));
            noticesGrid.Children.Add(Place(CreateNoticeLabel("HighSeasonAdvice", isNotNullOrEmptyBoolConverter), row: 3, column: 0, columnSpan: 2));

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            RegisterName(nameScope, "MainCalendar", this.MainCalendar);
            RegisterName(nameScope, "LeftButton", this.LeftButton);
            RegisterName(nameScope, "HeaderLabel", this.HeaderLabel);
            RegisterName(nameScope, "RightButton", this.RightButton);

            this.Content = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Children = { datesGrid, this.MainCalendar, noticesGrid }
            };
            this.Behaviors.Add(new CalendarBehavior());
        }

        /// <summary>
        /// The converter is passed in so both notice labels share the instance that is stored in
        /// Resources.
        /// </summary>
        private static Label CreateNoticeLabel(string path, IValueConverter visibilityConverter)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = NoticeTextColor,
                FontFamily = "CircularStdBook",
                FontSize = 13
            };
            // The same path drives both text and visibility, so a null or empty notice takes no
            // row space.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: visibilityConverter));
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Null dates show the placeholder through TargetNullValue, and a broken path shows it
        /// through FallbackValue, so the label never shows blank. The format key is translated
        /// once, when the binding is built.
        /// </summary>
        private static Binding DateBinding(string path, IValueConverter converter, string formatKey, string placeholder) =>
            new Binding(path, converter: converter, converterParameter: Translate(formatKey))
            {
                TargetNullValue = placeholder,
                FallbackValue = placeholder
            };

        /// <summary>
        /// Returns the same object so the call can be nested inside Place around an object
        /// initializer.
        /// </summary>
        private static T Bind<T>(T bindable, BindableProperty property, BindingBase binding) where T : BindableObject
        {
            bindable.SetBinding(property, binding);
            return bindable;
        }

        /// <summary>
        /// Spans are always set, so a reused view never keeps an old span. They default to 1.
        /// </summary>
        private static T Place<T>(T view, int row, int column, int rowSpan = 1, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }

        /// <summary>
        /// ProvideValue gets a null service provider, so the translation is read once, when called,
        /// rather than bound.
        /// </summary>
        private static string Translate(string key) =>
            (string)new TranslateExtension { Text = key }.ProvideValue(null);

        /// <summary>
        /// Returns the glyph that matches the current text direction, so arrows flip for
        /// right-to-left languages.
        /// </summary>
        private static string TranslateInput(string ltrGlyph, string rtlGlyph)
        {
            var extension = new TranslateInputExtension();
            extension.SetValue(TranslateInputExtension.LtrObjectProperty, ltrGlyph);
            extension.SetValue(TranslateInputExtension.RtlObjectProperty, rtlGlyph);
            // The cast to IMarkupExtension selects the non-generic ProvideValue, which returns
            // object, before the cast to string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        /// <summary>
        /// Throws if the application resource is missing or of another type. It must run after
        /// Application.Current has its resources loaded.
        /// </summary>
        private static T AppResource<T>(string key) => (T)Application.Current.Resources[key];

        /// <summary>
        /// Registering the names lets FindByName and name-scope lookups reach controls that were
        /// built in code rather than in XAML.
        /// </summary>
        private static void RegisterName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // An existing StyleId is kept and only a null one is filled, so UI lookups by StyleId
            // still find the element by its registered name.
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }
    }
}
