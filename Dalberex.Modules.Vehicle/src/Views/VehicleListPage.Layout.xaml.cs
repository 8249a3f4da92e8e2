/*
 * Builds the vehicle list page in code: a header, an approval banner, a grouped vehicle list or an
 * empty-state panel, a browse link, and three tap-to-dismiss hint overlays. HasNoVehicles decides
 * whether the list or the empty panel shows, and which header setup applies.
 */
using System.Collections.Generic;
using Core.FE.XAM.Converters;
using Core.FE.XAM.Extensions.Markup;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.ViewModels;
using FFImageLoading.Forms;
using ProgressRingControl.Forms.Plugin;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using CommonTranslateExtension = Dalberex.Common.Resources.TranslateExtension;
using VehicleTranslateExtension = Dalberex.Modules.Vehicle.Resources.TranslateExtension;

namespace Dalberex.Modules.Vehicle.Views
{
    public sealed partial class VehicleListPage : Core.FE.XAM.Pages.Reactive.ReactiveTabbedContentPage<VehicleListPageViewModel>
    {
        private CustomContentHeader Header;
        private PancakeView GetApprovedButton;
        private ListView VehicleList;
        private StackLayout OpenBrowsePageButton;

        /// <summary>
        /// Both header triggers read HasNoVehicles, one through the inverse converter, so exactly
        /// one trigger's setters apply at a time.
        /// </summary>
        private void InitializeComponent()
        {
            FlowDirection = (FlowDirection)((IMarkupExtension)new FlowDirectionExtension()).ProvideValue(null);
            BackgroundColor = (Color)FindStaticResource("MainBackgroundColor");
            this.SetBinding(IsBusyProperty, "IsBusy");

            var inverseBoolConverter = new InverseBoolConverter();
            Resources.Add("InverseBoolConverter", inverseBoolConverter);

            var rootGrid = new Grid
            {
                StyleClass = new List<string> { "FilledView", "StrippedGrid" }
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var contentStack = new StackLayout
            {
                StyleClass = new List<string> { "FilledView", "StrippedStackLayout" },
                Spacing = 10
            };
            Grid.SetRow(contentStack, 0);
            Grid.SetColumn(contentStack, 0);

            // Header
            Header = new CustomContentHeader
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                HeaderTitle = Translate("myCars")
            };
            Header.SetValue(CustomContentHeader.HasRightImageProperty, true);
            Header.SetValue(CustomContentHeader.RightImageProperty, ImageSource.FromFile("add_cars.png"));
            Header.SetBinding(CustomContentHeader.RightCommandProperty, "OpenAddVehicleCommand");
            Header.SetValue(CustomContentHeader.HasBottomShadowProperty, false);

            var hasVehiclesTrigger = new DataTrigger(typeof(CustomContentHeader))
            {
                Binding = new Binding("HasNoVehicles", converter: inverseBoolConverter),
                Value = "True"
            };
            hasVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HeaderTitleProperty, Value = Translate("myCars") });
            hasVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HasRightImageProperty, Value = true });
            hasVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HasRightHeaderProperty, Value = false });
            hasVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.RightCommandProperty, Value = new Binding("OpenAddVehicleCommand") });
            Header.Triggers.Add(hasVehiclesTrigger);

            var noVehiclesTrigger = new DataTrigger(typeof(CustomContentHeader))
            {
                Binding = new Binding("HasNoVehicles"),
                Value = "True"
            };
            noVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HeaderTitleProperty, Value = "" });
            noVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HasRightImageProperty, Value = false });
            noVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.RightHeaderProperty, Value = Translate("howWeWork") });
            noVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.HasRightHeaderProperty, Value = true });
            noVehiclesTrigger.Setters.Add(new Setter { Property = CustomContentHeader.RightCommandProperty, Value = new Binding("OpenHowDalberexWorksCommand") });
            Header.Triggers.Add(noVehiclesTrigger);

            contentStack.Children.Add(Header);

            // Get approved banner
            var getApprovedColor = Color.FromRgb(234, 56, 15);
            GetApprovedButton = new PancakeView
            {
                BackgroundColor = getApprovedColor,
                HeightRequest = 65,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 10,
                Border = new Border { Thickness = 1, Color = getApprovedColor },
                IsClippedToBounds = true
            };
            GetApprovedButton.SetBinding(VisualElement.IsVisibleProperty, "IsGetApprovedVisible");
            GetApprovedButton.SetBinding(TouchEffect.CommandProperty, "OpenGetApprovedScreenCommand");
            GetApprovedButton.SetValue(TouchEffect.NativeAnimationProperty, true);

            var getApprovedGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            getApprovedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            getApprovedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            getApprovedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            getApprovedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            getApprovedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var ringStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRowSpan(ringStack, 2);
            Grid.SetColumn(ringStack, 0);

            var verifyingRing = new ProgressRing
            {
                WidthRequest = 50,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            verifyingRing.SetBinding(ProgressBar.ProgressProperty, "VerifyingPercentage", BindingMode.OneWay);
            verifyingRing.SetValue(ProgressRing.RingBaseColorProperty, Color.FromRgba(151, 151, 151, 102));
            verifyingRing.SetValue(ProgressRing.RingProgressColorProperty, Color.White);
            verifyingRing.SetValue(ProgressRing.RingThicknessProperty, 5d);
            ringStack.Children.Add(verifyingRing);
            getApprovedGrid.Children.Add(ringStack);

            var percentageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 6
            };
            Grid.SetRow(percentageLabel, 0);
            Grid.SetRowSpan(percentageLabel, 2);
            Grid.SetColumn(percentageLabel, 0);
            percentageLabel.SetBinding(Label.TextProperty, "PercentageString");
            getApprovedGrid.Children.Add(percentageLabel);

            var getApprovedTitle = new Label
            {
                Margin = new Thickness(5, 3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                Text = Translate("getApprovedToRent"),
                TextColor = Color.White,
                FontFamily = "CircularStdMedium",
                FontSize = 15
            };
            Grid.SetRow(getApprovedTitle, 0);
            Grid.SetColumn(getApprovedTitle, 1);
            getApprovedGrid.Children.Add(getApprovedTitle);

            var getApprovedSubtitle = new Label
            {
                Margin = new Thickness(5, 3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Text = Translate("completeProfileToRent"),
                TextColor = Color.White,
                FontFamily = "CircularStdMedium",
                FontSize = 8
            };
            Grid.SetRow(getApprovedSubtitle, 1);
            Grid.SetColumn(getApprovedSubtitle, 1);
            getApprovedGrid.Children.Add(getApprovedSubtitle);

            var closeButton = new ContentView
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = new Image
                {
                    WidthRequest = 14,
                    HeightRequest = 14,
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromFile("white_close_icon")
                }
            };
            Grid.SetRow(closeButton, 0);
            Grid.SetColumn(closeButton, 2);
            closeButton.SetBinding(VisualElement.IsVisibleProperty, "IsGetApprovedCloseButtonVisible");
            closeButton.SetBinding(TouchEffect.CommandProperty, "CloseGetApprovedViewCommand");
            closeButton.SetValue(TouchEffect.NativeAnimationProperty, true);
            getApprovedGrid.Children.Add(closeButton);

            GetApprovedButton.Content = getApprovedGrid;
            contentStack.Children.Add(GetApprovedButton);

            // Vehicle list
            VehicleList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)FindStaticResource("VehicleCard"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsGroupingEnabled = true,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate),
                ItemTemplate = new DataTemplate(LoadVehicleItemTemplate)
            };
            VehicleList.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoVehicles", converter: inverseBoolConverter));
            VehicleList.SetBinding(ListView.ItemsSourceProperty, "VehicleGroups");
            VehicleList.SetBinding(ListView.IsRefreshingProperty, "IsVehiclesListRefreshing");
            contentStack.Children.Add(VehicleList);

            // Empty state
            var emptyStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5
            };
            emptyStack.SetBinding(VisualElement.IsVisibleProperty, "HasNoVehicles");

            emptyStack.Children.Add(new Image
            {
                WidthRequest = 85,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("empty_car_list_icon"),
                Aspect = Aspect.AspectFit
            });

            emptyStack.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("noCarsTillNowOwner"),
                FontFamily = "CircularStdBook",
                FontSize = 13
            });

            emptyStack.Children.Add(new Label
            {
                Margin = new Thickness(25, 10),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("getStartedAndUnloackEarnings"),
                FontFamily = "CircularStdBook",
                FontSize = 13
            });

            var addYourCarButton = new Button
            {
                Style = (Style)FindStaticResource("PrimaryMainActionButtonStyle"),
                Margin = new Thickness(25, 5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("addYourCar"),
                CornerRadius = 10
            };
            addYourCarButton.SetBinding(Button.CommandProperty, "OpenAddVehicleCommand");
            emptyStack.Children.Add(addYourCarButton);

            contentStack.Children.Add(emptyStack);

            // Browse other listings
            OpenBrowsePageButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(10, 5),
                Orientation = StackOrientation.Horizontal
            };
            OpenBrowsePageButton.SetBinding(TouchEffect.CommandProperty, "OpenBrowsePageCommand");
            OpenBrowsePageButton.SetValue(TouchEffect.NativeAnimationProperty, true);

            OpenBrowsePageButton.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("checkOutOtherCarListing"),
                TextColor = Color.Black,
                FontSize = 13
            });

            var carImagesStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = -15
            };
            carImagesStack.Children.Add(new Image { WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile("car_01") });
            carImagesStack.Children.Add(new Image { WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile("car_02") });
            carImagesStack.Children.Add(new Image { WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile("car_03") });
            carImagesStack.Children.Add(new Image { WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile("car_04") });
            OpenBrowsePageButton.Children.Add(carImagesStack);

            contentStack.Children.Add(OpenBrowsePageButton);

            rootGrid.Children.Add(contentStack);

            // Hint overlays
            rootGrid.Children.Add(CreateHintOverlay("IsAddMoreCarsOverlayVisible", "hintOverlay_vehicleListPage_addMoreCars", "DismissAddMoreCarsOverlayCommand"));
            rootGrid.Children.Add(CreateHintOverlay("IsTripsPendingOverlayVisible", "hintOverlay_vehicleListPage_tripsPending", "DismissTripsPendingOverlayCommand"));
            rootGrid.Children.Add(CreateHintOverlay("IsAttentionCarsOverlayVisible", "hintOverlay_vehicleListPage_attentionCars", "DismissAttentionCarsOverlayCommand"));

            Content = rootGrid;
        }

        private static CachedImage CreateHintOverlay(string visibilityPath, string imageKey, string dismissCommandPath)
        {
            var overlay = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = TranslateImage(imageKey),
                Aspect = Aspect.Fill
            };
            // The overlay shares the content stack's grid cell and is added after it, so when
            // visible it covers the whole page.
            Grid.SetRow(overlay, 0);
            Grid.SetColumn(overlay, 0);
            overlay.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, dismissCommandPath);
            overlay.GestureRecognizers.Add(tapGesture);

            return overlay;
        }

        private static string Translate(string key)
        {
            return (string)new VehicleTranslateExtension { Text = key }.ProvideValue(null);
        }

        private static ImageSource TranslateImage(string key)
        {
            // The translated text is cast to string and then implicitly converted to an
            // ImageSource.
            return (string)((IMarkupExtension)new CommonTranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object FindStaticResource(string key)
        {
            // The ResourceDictionary indexer throws if the key is missing.
            return Application.Current.Resources[key];
        }
    }
}
