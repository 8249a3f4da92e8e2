/*
 * Builds the driver trip history page in code: a row of two tab buttons above an empty-state label
 * and a pull-to-refresh list for completed trips, then another label and list for cancelled
 * requests. InitializeComponent creates one EqualToIntegerConverter, stores it as a page resource
 * and passes it to every tab trigger. Each trigger feeds the view model's SelectedIndex and the
 * tab's index string through that converter and matches the result against true or false to swap
 * colours and fonts. Tapping a tab sends the same index string to ChangeSelectedTabCommand. Texts
 * come from TranslateExtension, and shared colours and styles come from Application.Current
 * resources.
 */
using System;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using EqualToIntegerConverter = Core.FE.XAM.Converters.EqualToIntegerConverter;
using FlowDirectionExtension = Core.FE.XAM.Extensions.Markup.FlowDirectionExtension;
using LabelExtension = Dalberex.Common.Extensions.LabelExtension;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverTripHistoryPage : ReactiveTabbedContentPage<DriverTripHistoryPageViewModel>
    {
        private static readonly Color SelectedTabColor = Color.FromHex("#EE2430");
        /// <summary>
        /// Color.FromRgba with int arguments uses a 0–255 scale, so an alpha of 36 gives a border
        /// of roughly 14% opacity.
        /// </summary>
        private static readonly Color UnselectedTabBorderColor = Color.FromRgba(39, 44, 128, 36);
        private static readonly Color EmptyTextColor = Color.FromRgb(59, 59, 77);

        /// <summary>
        /// The converter is created before CreateTabButton runs because both tabs' triggers need
        /// it. StyleId is filled only when nothing has set it yet. All four labels and lists go
        /// into the same vertical stack, and nothing here hides any of them.
        /// </summary>
        private void InitializeComponent()
        {
            var equalToConverter = new EqualToIntegerConverter();
            Resources = new ResourceDictionary
            {
                { "EqualToConverter", equalToConverter }
            };

            if (StyleId == null)
            {
                StyleId = "ThisPage";
            }

            Title = Translate("tripsHistoryText");
            FlowDirection = (FlowDirection)((IMarkupExtension)new FlowDirectionExtension()).ProvideValue(null);
            BackgroundColor = GetResource<Color>("MainBackgroundColor");
            this.SetBinding(IsBusyProperty, "IsBusy");
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, null);
            NavigationPage.SetIconColor(this, Color.Black);

            CompletedTripsButton = CreateTabButton("CompletedTripsButton", "0", "completed", equalToConverter);
            CancelledRequestsButton = CreateTabButton("CancelledRequestsButton", "1", "cancelled", equalToConverter);

            var tabs = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                Children = { CompletedTripsButton, CancelledRequestsButton }
            };

            NoCompletedTripsLabel = CreateEmptyLabel("NoCompletedTripsLabel", "noCompletedTrips");
            TripsList = CreateHistoryList(
                "TripsList",
                "VehicleCard",
                "RefreshTripsCommand",
                "Trips",
                "IsTripsRefreshing",
                LoadTripItemTemplate,
                "IsTripsLoadMoreVisible",
                "LoadMoreTripsCommand");

            NoCancelledRequestsLabel = CreateEmptyLabel("NoCancelledRequestsLabel", "noRequestsCancelled");
            RequestsList = CreateHistoryList(
                "RequestsList",
                "RequestCard",
                "RefreshRequestsCommand",
                "Requests",
                "IsRequestsRefreshing",
                LoadRequestItemTemplate,
                "IsRequestsLoadMoreVisible",
                "LoadMoreRequestsCommand");

            ThisPage = this;

            Content = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    tabs,
                    NoCompletedTripsLabel,
                    TripsList,
                    NoCancelledRequestsLabel,
                    RequestsList
                }
            };
        }

        /// <summary>
        /// The label and the PancakeView each get a pair of triggers, one for when the tab is
        /// selected and one for when it is not. The string tabIndex, "0" or "1", serves as both the
        /// converter parameter and the command parameter.
        /// </summary>
        private static PancakeView CreateTabButton(string name, string tabIndex, string textKey, IValueConverter converter)
        {
            var label = new Label
            {
                Margin = new Thickness(15, 5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey),
                FontSize = 13
            };
            // When selected, the tab shows white bold text on the solid SelectedTabColor
            // background set at 132.
            label.Triggers.Add(CreateTabTrigger(typeof(Label), tabIndex, true, converter,
                new Setter { Property = Label.TextColorProperty, Value = Color.White },
                new Setter { Property = Label.FontFamilyProperty, Value = "CircularStdBold" }));
            label.Triggers.Add(CreateTabTrigger(typeof(Label), tabIndex, false, converter,
                new Setter { Property = Label.TextColorProperty, Value = GetResource<object>("AppDarkGray") },
                new Setter { Property = Label.FontFamilyProperty, Value = "CircularStdMedium" }));

            var button = new PancakeView
            {
                StyleId = name,
                Margin = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                CornerRadius = 15
            };
            // The path resolves against the BindingContext the button inherits from the page, so
            // the command comes from the page's view model.
            button.SetBinding(TouchEffect.CommandProperty, "ChangeSelectedTabCommand");
            TouchEffect.SetCommandParameter(button, tabIndex);
            TouchEffect.SetNativeAnimation(button, true);
            button.Triggers.Add(CreateTabTrigger(typeof(PancakeView), tabIndex, true, converter,
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = SelectedTabColor },
                new Setter { Property = PancakeView.BorderProperty, Value = new Border { Thickness = 1, Color = SelectedTabColor } }));
            button.Triggers.Add(CreateTabTrigger(typeof(PancakeView), tabIndex, false, converter,
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                new Setter { Property = PancakeView.BorderProperty, Value = new Border { Thickness = 1, Color = UnselectedTabBorderColor } }));
            button.Content = label;

            return button;
        }

        /// <summary>
        /// Value is a boxed bool, so the trigger fires only when the converter returns a bool equal
        /// to isSelected. Each call builds its own Binding, so no two triggers share one.
        /// </summary>
        private static DataTrigger CreateTabTrigger(Type targetType, string tabIndex, bool isSelected, IValueConverter converter, params Setter[] setters)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("SelectedIndex", converter: converter, converterParameter: tabIndex),
                Value = isSelected
            };
            // Setters are added in the order passed; calling with no setters gives a trigger that
            // changes nothing.
            foreach (var setter in setters)
            {
                trigger.Setters.Add(setter);
            }
            return trigger;
        }

        private static Label CreateEmptyLabel(string name, string textKey)
        {
            return new Label
            {
                StyleId = name,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey),
                TextColor = EmptyTextColor,
                FontFamily = "CircularStdMedium",
                FontSize = 20
            };
        }

        private static ListView CreateHistoryList(
            string name,
            string styleKey,
            string refreshCommandPath,
            string itemsPath,
            string refreshingPath,
            Func<object> loadItemTemplate,
            string loadMoreVisiblePath,
            string loadMoreCommandPath)
        {
            // The footer is the list's "load more" control: its visibility and its tap command
            // both come from view model paths passed by the caller.
            var footer = new LabelExtension
            {
                Style = GetResource<Style>("LargeBlackLabel"),
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Text = Translate("loadMore")
            };
            footer.SetBinding(VisualElement.IsVisibleProperty, loadMoreVisiblePath);
            footer.SetBinding(TouchEffect.CommandProperty, loadMoreCommandPath);
            TouchEffect.SetNativeAnimation(footer, true);

            // RowHeight is -1 on iOS and 0 elsewhere, with HasUnevenRows on. DataTemplate calls
            // loadItemTemplate to build each row's content.
            var list = new ListView
            {
                StyleId = name,
                Style = GetResource<Style>(styleKey),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                RowHeight = Device.RuntimePlatform == Device.iOS ? -1 : 0,
                ItemTemplate = new DataTemplate(loadItemTemplate),
                Footer = footer
            };
            list.SetBinding(ListView.RefreshCommandProperty, refreshCommandPath);
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            // TwoWay lets the pull gesture write true back to the view model, which must set the
            // property to false to stop the spinner.
            list.SetBinding(ListView.IsRefreshingProperty, refreshingPath, BindingMode.TwoWay);

            return list;
        }

        private static string Translate(string key)
        {
            // ProvideValue gets a null service provider, so the extension has to resolve the key
            // without one.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // A missing key makes the indexer throw, and a stored value of another type makes the
            // cast throw. Application.Current must already exist when the page is built.
            return (T)Application.Current.Resources[key];
        }
    }
}
