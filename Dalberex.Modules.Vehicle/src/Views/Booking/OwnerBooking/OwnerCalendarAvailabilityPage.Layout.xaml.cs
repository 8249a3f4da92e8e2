/*
 * Builds this page's layout in code: a multi-select month calendar two-way bound to SelectedDates,
 * with custom arrow headers and bottom buttons whose visibility and commands come from view-model
 * bindings.
 */
using System;
using System.Linq;
using Core.FE.XAM.Converters;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.Resources;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    public sealed partial class OwnerCalendarAvailabilityPage : ContentPage
    {
        /// <summary>
        /// Assigned in InitializeComponent, so it stays null until that runs.
        /// </summary>
        private SfCalendar MainCalendar;
        private Label HeaderLabel;

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // The resource indexer throws if the key is missing, and the cast fails if the stored
            // type differs.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Continue shows only when IsFirstPublish is true, and Cancel/Save only when it is false.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = GetResource<Color>("MainBackgroundColor");
            Resources.Add("InverseBoolConverter", new InverseBoolConverter());
            var inverseBoolConverter = (IValueConverter)Resources["InverseBoolConverter"];
            var cancelColor = Color.FromHex("#E61919");

            var header = new CustomContentHeader
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            header.SetBinding(CustomContentHeader.LeftCommandProperty, new Binding("GoBackCommand"));
            header.SetValue(CustomContentHeader.HasLeftImageProperty, true);
            header.SetValue(CustomContentHeader.LeftImageProperty, ImageSource.FromFile("AppRedBack"));
            header.HeaderTitle = Translate("Availablity");

            var mainGrid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 10, 10, 20),
                RowSpacing = 5,
                ColumnSpacing = 10
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(400) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleLabel = new Label
            {
                Style = GetResource<Style>("LargePrimaryLabel"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("selectUnavailableDates"),
                TextColor = GetResource<Color>("PrimaryColor"),
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            mainGrid.Children.Add(titleLabel);

            var messageLabel = new Label
            {
                Style = GetResource<Style>("SmallBlackLabel"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("selectUnavailableDatesMessage"),
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 13
            };
            Grid.SetRow(messageLabel, 1);
            Grid.SetColumn(messageLabel, 0);
            Grid.SetColumnSpan(messageLabel, 2);
            mainGrid.Children.Add(messageLabel);

            MainCalendar = new SfCalendar
            {
                StyleId = "MainCalendar",
                HeightRequest = 400,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            MainCalendar.SetValue(SfCalendar.ShowYearViewProperty, false);
            MainCalendar.SetValue(SfCalendar.ViewModeProperty, ViewMode.MonthView);
            MainCalendar.SetValue(SfCalendar.SelectionModeProperty, Syncfusion.SfCalendar.XForms.SelectionMode.MultiSelection);
            MainCalendar.SetValue(SfCalendar.ShowNavigationButtonsProperty, true);
            MainCalendar.SetBinding(SfCalendar.SelectedDatesProperty, new Binding("SelectedDates", BindingMode.TwoWay));
            Grid.SetRow(MainCalendar, 2);
            Grid.SetColumn(MainCalendar, 0);
            Grid.SetColumnSpan(MainCalendar, 2);

            var calendarHeader = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(20, 0, 20, 0)
            };
            calendarHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            calendarHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            calendarHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var leftButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 15, 20, 15),
                Source = ImageSource.FromFile("arrow_left_red_3")
            };
            leftButton.Clicked += LeftButton_Clicked;
            Grid.SetColumn(leftButton, 0);
            calendarHeader.Children.Add(leftButton);

            HeaderLabel = new Label
            {
                StyleId = "HeaderLabel",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("PrimaryColor"),
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            Grid.SetColumn(HeaderLabel, 1);
            calendarHeader.Children.Add(HeaderLabel);

            var rightButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(20, 15, 0, 15)
            };
            rightButton.Clicked += RightButton_Clicked;
            rightButton.Source = ImageSource.FromFile("arrow_right_red_3");
            Grid.SetColumn(rightButton, 2);
            calendarHeader.Children.Add(rightButton);

            MainCalendar.SetValue(SfCalendar.HeaderViewProperty, calendarHeader);

            var monthViewSettings = new MonthViewSettings
            {
                CurrentMonthTextColor = GetResource<Color>("PrimaryColor")
            };
            monthViewSettings.SetValue(MonthViewSettings.DateSelectionColorProperty, Color.Black);
            monthViewSettings.TodayTextColor = GetResource<Color>("PrimaryColor");
            monthViewSettings.SetValue(MonthViewSettings.SelectedDayTextColorProperty, Color.White);
            monthViewSettings.SetValue(MonthViewSettings.DayHeaderFormatProperty, "EEE");
            monthViewSettings.SetValue(MonthViewSettings.DayFontSizeProperty, 12d);
            monthViewSettings.SetValue(MonthViewSettings.DayHeaderFontSizeProperty, 14d);
            if (Device.RuntimePlatform == Device.Android)
            {
                monthViewSettings.SelectionRadius = 12;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                monthViewSettings.SelectionRadius = 10;
            }
            monthViewSettings.SetValue(MonthViewSettings.SelectionShapeProperty, SelectionShape.Circle);
            monthViewSettings.SetValue(MonthViewSettings.TodaySelectionTextColorProperty, Color.White);
            monthViewSettings.TodaySelectionBackgroundColor = GetResource<Color>("PrimaryColor");
            monthViewSettings.SetValue(MonthViewSettings.DayHeaderTextColorProperty, Color.Black);
            monthViewSettings.SetValue(MonthViewSettings.HeaderBackgroundColorProperty, Color.White);
            monthViewSettings.SetValue(MonthViewSettings.TodayBorderColorProperty, Color.White);
            MainCalendar.SetValue(SfCalendar.MonthViewSettingsProperty, monthViewSettings);

            mainGrid.Children.Add(MainCalendar);

            var legendLabel = new ImageRichLabel
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0)
            };
            Grid.SetRow(legendLabel, 3);
            Grid.SetColumn(legendLabel, 0);
            Grid.SetColumnSpan(legendLabel, 2);
            legendLabel.Text = Translate("UnAvailableForBooking");
            legendLabel.LabelStyle = GetResource<Style>("DefaultDarkGrayLabel");
            legendLabel.SetValue(ImageRichLabel.HasLeftImageProperty, true);
            legendLabel.SetValue(ImageRichLabel.LeftImagePlaceholderProperty, ImageSource.FromFile("schedule_available"));
            legendLabel.SetValue(ImageRichLabel.HasBottomProperty, false);
            mainGrid.Children.Add(legendLabel);

            var continueButton = new Button
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(12),
                Text = Translate("Continue"),
                TextColor = Color.White,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                CornerRadius = 5
            };
            Grid.SetRow(continueButton, 5);
            Grid.SetColumn(continueButton, 0);
            Grid.SetColumnSpan(continueButton, 2);
            continueButton.SetBinding(IsVisibleProperty, new Binding("IsFirstPublish"));
            continueButton.SetBinding(Button.CommandProperty, new Binding("SubmitAvailabilityCommand"));
            mainGrid.Children.Add(continueButton);

            var cancelButton = new Button
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(12),
                Text = Translate("cancel"),
                TextColor = cancelColor,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                BorderColor = cancelColor,
                BorderWidth = 1,
                CornerRadius = 5
            };
            Grid.SetRow(cancelButton, 5);
            Grid.SetColumn(cancelButton, 0);
            cancelButton.SetBinding(IsVisibleProperty, new Binding("IsFirstPublish", converter: inverseBoolConverter));
            cancelButton.SetBinding(Button.CommandProperty, new Binding("GoBackCommand"));
            mainGrid.Children.Add(cancelButton);

            var saveButton = new Button
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(12),
                Text = Translate("SaveChanges"),
                TextColor = Color.White,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                CornerRadius = 5
            };
            Grid.SetRow(saveButton, 5);
            Grid.SetColumn(saveButton, 1);
            saveButton.SetBinding(IsVisibleProperty, new Binding("IsFirstPublish", converter: inverseBoolConverter));
            saveButton.SetBinding(Button.CommandProperty, new Binding("SubmitAvailabilityCommand"));

            var rejectionTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("SourcePage"),
                Value = "Booking_RejectionReason"
            };
            rejectionTrigger.Setters.Add(new Setter
            {
                Property = Button.CommandProperty,
                Value = new Binding("UpdateVehicleAvailabilityCommand")
            });
            rejectionTrigger.Setters.Add(new Setter
            {
                Property = Button.TextProperty,
                Value = Translate("update")
            });
            saveButton.Triggers.Add(rejectionTrigger);
            mainGrid.Children.Add(saveButton);

            var rootLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                Spacing = 0
            };
            rootLayout.Children.Add(header);
            rootLayout.Children.Add(mainGrid);

            var contentPage = new CustomContentPage
            {
                ContentView = rootLayout
            };
            SetValue(ContentProperty, contentPage);
        }
    }
}
