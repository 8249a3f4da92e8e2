/*
 * Builds the owner trip history page in code: a header with a back command, two tab frames, and
 * two lists. One list shows trips and the other shows requests, each with an empty-state label and
 * a load-more footer. Everything binds by property name to the page's BindingContext.
 * AllSelectedIndex drives which tab is styled as selected and which empty label can appear.
 * IsTripSelected switches which list is visible. ChangeSelectedTabCommand receives the tapped
 * tab's index as a string.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Controls;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using TranslateExtension = Dalberex.Modules.Vehicle.Resources.TranslateExtension;
    public partial class OwnerTripHistoryPage : ContentPage
    {
        /// <summary>
        /// Holds the page itself, registered under the same name in the page's name scope.
        /// </summary>
        private OwnerTripHistoryPage ThisPage;

        /// <summary>
        /// Resources is assigned before any FindStaticResource call, because that lookup checks the
        /// page's own dictionary first. The new dictionary holds only the two converters, so every
        /// other key falls through to the application resources. The trips and requests layouts
        /// bind IsVisible to IsTripSelected, the second through the inverse converter, so only one
        /// list shows at a time.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            if (StyleId == null)
            {
                StyleId = "ThisPage";
            }
            ThisPage = this;

            var inverseBoolConverter = new InverseBoolConverter();
            var equalToConverter = new EqualToIntegerConverter();
            Resources = new ResourceDictionary
            {
                { "InverseBoolConverter", inverseBoolConverter },
                { "EqualToConverter", equalToConverter }
            };

            BackgroundColor = (Color)FindStaticResource("SecondaryBackgroundColor");

            var header = new CustomContentHeader
            {
                HeaderTitle = Translate("tripsHistoryText")
            };
            header.SetBinding(CustomContentHeader.LeftCommandProperty, "GoBackCommand");
            header.SetValue(CustomContentHeader.HasLeftImageProperty, true);
            header.SetValue(CustomContentHeader.LeftImageProperty, ImageSource.FromFile("arrow_left"));

            var tabsLayout = new StackLayout
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateTabFrame("0", "completed", equalToConverter),
                    CreateTabFrame("1", "cancelled", equalToConverter)
                }
            };

            var tripsList = new ListView
            {
                Style = (Style)FindStaticResource("VehicleCard"),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                RowHeight = Device.RuntimePlatform == Device.iOS ? -1 : 0,
                ItemTemplate = new DataTemplate(LoadOwnerTripTemplate),
                Footer = CreateLoadMoreFooter("OwnerTrips.Count")
            };
            tripsList.SetBinding(ListView.RefreshCommandProperty, "RefreshTripsCommand");
            tripsList.SetBinding(ListView.ItemsSourceProperty, "OwnerTrips");
            tripsList.SetBinding(ListView.IsRefreshingProperty, "IsDriverRequestsListRefreshing", BindingMode.TwoWay);
            tripsList.SetBinding(ListView.SelectedItemProperty, "SelectedTrip", BindingMode.TwoWay);

            var tripsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    CreateEmptyLabel("noCompletedTrips", "OwnerTrips.Count", "0"),
                    tripsList
                }
            };
            tripsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsTripSelected");

            var tripsContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { tripsLayout }
            };

            var requestsList = new ListView
            {
                Style = (Style)FindStaticResource("RequestCard"),
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(LoadOwnerRequestTemplate),
                Footer = CreateLoadMoreFooter("OwnerRequests.Count")
            };
            requestsList.SetBinding(ListView.RefreshCommandProperty, "RefreshDriverRequestsCommand");
            requestsList.SetBinding(ListView.ItemsSourceProperty, "OwnerRequests");
            requestsList.SetBinding(ListView.SelectedItemProperty, "SelectedRequest", BindingMode.TwoWay);
            requestsList.SetBinding(ListView.IsRefreshingProperty, "IsDriverRequestsListRefreshing", BindingMode.TwoWay);

            var requestsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    CreateEmptyLabel("noRequestsCancelled", "OwnerRequests.Count", "1"),
                    requestsList
                }
            };
            requestsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsTripSelected", converter: inverseBoolConverter);

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children = { tabsLayout, tripsContainer, requestsLayout }
            };

            var grid = new Grid
            {
                Style = (Style)FindStaticResource("FullScreenGrid"),
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                Children = { contentLayout }
            };

            var mainLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { header, grid }
            };

            Content = new CustomContentPage { Content = mainLayout };
        }

        /// <summary>
        /// Builds one tab whose look follows AllSelectedIndex compared with tabIndex by the
        /// converter. For example, if AllSelectedIndex is 1, tab "1" gets white bold text on a red
        /// frame and tab "0" gets gray medium text on a transparent frame.
        /// </summary>
        private ExtFrame CreateTabFrame(string tabIndex, string titleKey, IValueConverter equalToConverter)
        {
            var label = new Label
            {
                Margin = new Thickness(15, 5),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate(titleKey),
                FontSize = 13
            };
            // The selected style, applied when the converter result matches "True".
            label.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("AllSelectedIndex", converter: equalToConverter, converterParameter: tabIndex),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontFamilyProperty, Value = "CircularStdBold" }
                }
            });
            // The unselected style, so a tab reverts when selection moves away.
            label.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("AllSelectedIndex", converter: equalToConverter, converterParameter: tabIndex),
                Value = "False",
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("AppDarkGray") },
                    new Setter { Property = Label.FontFamilyProperty, Value = "CircularStdMedium" }
                }
            });

            var frame = new ExtFrame
            {
                Margin = new Thickness(5, 0),
                Padding = new Thickness(0),
                CornerRadius = 15,
                Content = label
            };
            // The frame triggers pair with the label triggers above, so text colour and background
            // change together.
            frame.Triggers.Add(new DataTrigger(typeof(ExtFrame))
            {
                Binding = new Binding("AllSelectedIndex", converter: equalToConverter, converterParameter: tabIndex),
                Value = "True",
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#EE2430") },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#EE2430") }
                }
            });
            frame.Triggers.Add(new DataTrigger(typeof(ExtFrame))
            {
                Binding = new Binding("AllSelectedIndex", converter: equalToConverter, converterParameter: tabIndex),
                Value = "False",
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#24272C80") }
                }
            });

            // The same string index is passed to the command, so the view model receives "0" or
            // "1" rather than an integer.
            var tap = new TapGestureRecognizer { CommandParameter = tabIndex };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeSelectedTabCommand");
            frame.GestureRecognizers.Add(tap);

            return frame;
        }

        /// <summary>
        /// The label starts hidden and appears only while all three conditions hold at once. Its
        /// list's count must be "0", the selected tab must equal selectedIndex, and IsGuest must be
        /// "False".
        /// </summary>
        private Label CreateEmptyLabel(string textKey, string countPath, string selectedIndex)
        {
            var label = new Label
            {
                Style = (Style)FindStaticResource("LargeBlackLabel"),
                IsVisible = false,
                Margin = new Thickness(0, 100, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate(textKey)
            };
            label.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding(countPath), Value = "0" },
                    new BindingCondition { Binding = new Binding("AllSelectedIndex"), Value = selectedIndex },
                    new BindingCondition { Binding = new Binding("IsGuest"), Value = "False" }
                },
                Setters =
                {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                }
            });
            return label;
        }

        /// <summary>
        /// countPath names the bound list's Count, so the footer is hidden while that list is
        /// empty.
        /// </summary>
        private StackLayout CreateLoadMoreFooter(string countPath)
        {
            var loadMoreLabel = new LabelExtension
            {
                Style = (Style)FindStaticResource("LargeBlackLabel"),
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("loadMore")
            };
            var loadMoreTap = new TapGestureRecognizer();
            loadMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "LoadMoreCommand");
            loadMoreLabel.GestureRecognizers.Add(loadMoreTap);
            // Hides only the label when HideLoadMore is true; the footer itself stays.
            loadMoreLabel.Triggers.Add(new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("HideLoadMore"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                }
            });

            var footer = new StackLayout
            {
                Children = { loadMoreLabel }
            };
            // With a count of 0 the whole footer disappears, even if HideLoadMore is false.
            footer.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(countPath),
                Value = "0",
                Setters =
                {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                }
            });
            return footer;
        }

        /// <summary>
        /// Looks in the page dictionary first, then in Application.Current.Resources. The
        /// application indexer throws KeyNotFoundException for a key absent from both.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, and the result is cast straight
            // to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
