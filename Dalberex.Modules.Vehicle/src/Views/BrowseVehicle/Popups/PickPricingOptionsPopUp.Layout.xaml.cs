/*
 * Builds the pricing popup in code: a card that slides in from the bottom, holding a header with a
 * close button, a grid of from/to price entries, a range slider and templated pricing options,
 * then apply and clear buttons. The entries and the slider share the
 * MinPriceSliderValue/MaxPriceSliderValue limits. Markup extensions are evaluated by hand through
 * a service provider that supplies each target property and parent chain.
 */
using System;
using System.Windows.Input;
using Dalberex.Common.Behaviors;
using Dalberex.Common.Extensions;
using Prism.Navigation.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public sealed partial class PickPricingOptionsPopUp : PickPricingOptionsPopUpBase
    {

        private void InitializeComponent()
        {
            FlowDirection = (FlowDirection)((IMarkupExtension)new Core.FE.XAM.Extensions.Markup.FlowDirectionExtension())
                .ProvideValue(CreateServiceProvider(FlowDirectionProperty, this));
            SetBinding(IsBusyProperty, new Binding("IsBusy"));
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.CubicOut,
                EasingOut = Easing.CubicIn,
                HasBackgroundAnimation = true
            };

            var card = new PancakeView();
            card.BackgroundColor = GetResource<Color>("MainBackgroundColor", BackgroundColorProperty, card);
            card.Margin = new Thickness(10);
            card.HorizontalOptions = LayoutOptions.Fill;
            card.VerticalOptions = LayoutOptions.End;
            card.Padding = new Thickness(0);
            card.Border = new Border { Thickness = 0 };
            card.CornerRadius = new CornerRadius(5);

            var content = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(15),
                Spacing = 10
            };

            var header = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };

            var titleLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.Text = Translate("priceCategory", Label.TextProperty, titleLabel);
            titleLabel.TextColor = Color.Black;
            titleLabel.FontAttributes = FontAttributes.Bold;
            titleLabel.FontSize = 13;
            header.Children.Add(titleLabel);

            var closeButton = new PancakeView
            {
                BackgroundColor = Color.FromHex("#EAEAEA"),
                WidthRequest = 30,
                HeightRequest = 30,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0)
            };
            var goBackCommand = new GoBackExtension()
                .ProvideValue(CreateServiceProvider(TouchEffect.CommandProperty, closeButton, header, content, card, this));
            closeButton.SetValue(TouchEffect.CommandProperty, goBackCommand);
            closeButton.SetValue(TouchEffect.NativeAnimationProperty, true);
            closeButton.Behaviors.Add(new CircularPancakeViewBehavior());
            closeButton.Content = new Image
            {
                WidthRequest = 18,
                HeightRequest = 18,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Size = 18,
                    Color = Color.FromHex("#757575"),
                    Glyph = "×"
                },
                Aspect = Aspect.AspectFit
            };
            header.Children.Add(closeButton);
            content.Children.Add(header);

            var pricesGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                RowSpacing = 20,
                ColumnSpacing = 10,
                RowDefinitions =
                {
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

            var fromLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(fromLabel, 0);
            Grid.SetColumn(fromLabel, 0);
            fromLabel.Text = Translate("fromText", Label.TextProperty, fromLabel);
            fromLabel.TextColor = Color.FromHex("#80000000");
            fromLabel.FontFamily = "CircularStdMedium";
            fromLabel.FontSize = 14;
            pricesGrid.Children.Add(fromLabel);

            var startPriceFrame = new PancakeView
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(5),
                Border = new Border { Color = Color.Black, Thickness = 1 },
                Shadow = new DropShadow { Color = Color.Transparent, Opacity = 0f, BlurRadius = 0f, Offset = new Point(0, 0) }
            };
            Grid.SetRow(startPriceFrame, 1);
            Grid.SetColumn(startPriceFrame, 0);

            var startPriceLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(12),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };

            StartPrice = new LimitlessEntryExtension
            {
                StyleId = "StartPrice",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            StartPrice.SetBinding(Entry.TextProperty, new Binding("FromPriceEntryValue", BindingMode.TwoWay));
            StartPrice.TextColor = Color.Black;
            StartPrice.FontSize = 14;
            StartPrice.SetValue(LimitlessEntryExtension.EmptyAllowedProperty, false);
            StartPrice.PlaceholderColor = Color.Black;
            StartPrice.MaxLength = 5;
            StartPrice.Keyboard = Keyboard.Numeric;
            StartPrice.SetBinding(LimitlessEntryExtension.MinLimitProperty, new Binding("MinPriceSliderValue"));
            StartPrice.SetBinding(LimitlessEntryExtension.MaxLimitProperty, new Binding("MaxPriceSliderValue"));
            StartPrice.SetValue(LimitlessEntryExtension.IsMinProperty, true);
            StartPrice.Focused += StartPrice_Focused;
            StartPrice.SetValue(LimitlessEntryExtension.ApplyLimitsProperty, false);
            StartPrice.SetValue(EntryExtension.RemoveBorderProperty, true);
            StartPrice.SetBinding(Entry.PlaceholderProperty, new Binding("MinPriceSliderValue"));
            startPriceLayout.Children.Add(StartPrice);

            var startCurrencyLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            startCurrencyLabel.Text = Translate("egp", Label.TextProperty, startCurrencyLabel);
            startCurrencyLabel.TextColor = Color.FromHex("#80000000");
            startCurrencyLabel.FontFamily = "CircularStdMedium";
            startCurrencyLabel.FontSize = 14;
            startPriceLayout.Children.Add(startCurrencyLabel);

            startPriceFrame.Content = startPriceLayout;
            pricesGrid.Children.Add(startPriceFrame);

            var toLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(toLabel, 0);
            Grid.SetColumn(toLabel, 1);
            toLabel.Text = Translate("toText", Label.TextProperty, toLabel);
            toLabel.TextColor = Color.FromHex("#80000000");
            toLabel.FontFamily = "CircularStdMedium";
            toLabel.FontSize = 14;
            pricesGrid.Children.Add(toLabel);

            var endPriceFrame = new PancakeView
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(5),
                Border = new Border { Color = Color.Black, Thickness = 1 },
                Shadow = new DropShadow { Color = Color.Transparent, Opacity = 0f, BlurRadius = 0f, Offset = new Point(0, 0) }
            };
            Grid.SetRow(endPriceFrame, 1);
            Grid.SetColumn(endPriceFrame, 1);

            var endPriceLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(12),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };

            EndPrice = new LimitlessEntryExtension
            {
                StyleId = "EndPrice",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            EndPrice.SetBinding(Entry.TextProperty, new Binding("ToPriceEntryValue", BindingMode.TwoWay));
            EndPrice.TextColor = Color.Black;
            EndPrice.FontSize = 14;
            EndPrice.Keyboard = Keyboard.Numeric;
            EndPrice.SetBinding(LimitlessEntryExtension.MinLimitProperty, new Binding("MinPriceSliderValue"));
            EndPrice.SetBinding(LimitlessEntryExtension.MaxLimitProperty, new Binding("MaxPriceSliderValue"));
            EndPrice.SetValue(LimitlessEntryExtension.IsMinProperty, false);
            EndPrice.Focused += EndPrice_Focused;
            EndPrice.MaxLength = 5;
            EndPrice.SetValue(LimitlessEntryExtension.ApplyLimitsProperty, false);
            EndPrice.SetValue(EntryExtension.RemoveBorderProperty, true);
            EndPrice.SetBinding(Entry.PlaceholderProperty, new Binding("MaxPriceSliderValue"));
            endPriceLayout.Children.Add(EndPrice);

            var endCurrencyLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            endCurrencyLabel.Text = Translate("egp", Label.TextProperty, endCurrencyLabel);
            endCurrencyLabel.TextColor = Color.FromHex("#80000000");
            endCurrencyLabel.FontFamily = "CircularStdMedium";
            endCurrencyLabel.FontSize = 14;
            endPriceLayout.Children.Add(endCurrencyLabel);

            endPriceFrame.Content = endPriceLayout;
            pricesGrid.Children.Add(endPriceFrame);

            var priceSlider = new RangeSlider
            {
                HeightRequest = 50,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(priceSlider, 2);
            Grid.SetColumn(priceSlider, 0);
            Grid.SetColumnSpan(priceSlider, 2);
            priceSlider.LowerThumbColor = GetResource<Color>("PrimaryColor", RangeSlider.LowerThumbColorProperty, priceSlider);
            priceSlider.LowerThumbSize = 18;
            priceSlider.LowerThumbRadius = 9;
            priceSlider.UpperThumbColor = GetResource<Color>("PrimaryColor", RangeSlider.UpperThumbColorProperty, priceSlider);
            priceSlider.UpperThumbSize = 18;
            priceSlider.UpperThumbRadius = 9;
            priceSlider.TrackColor = Color.FromHex("#727272");
            priceSlider.TrackHighlightColor = GetResource<Color>("PrimaryColor", RangeSlider.TrackHighlightColorProperty, priceSlider);
            priceSlider.SetBinding(RangeSlider.MinimumValueProperty, new Binding("MinPriceSliderValue", BindingMode.TwoWay));
            priceSlider.SetBinding(RangeSlider.MaximumValueProperty, new Binding("MaxPriceSliderValue", BindingMode.TwoWay));
            priceSlider.SetBinding(RangeSlider.LowerValueProperty, new Binding("FromPrice", BindingMode.TwoWay));
            priceSlider.SetBinding(RangeSlider.UpperValueProperty, new Binding("ToPrice", BindingMode.TwoWay));
            priceSlider.StepValue = 5;
            pricesGrid.Children.Add(priceSlider);

            var showPriceByLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(showPriceByLabel, 3);
            Grid.SetColumn(showPriceByLabel, 0);
            Grid.SetColumnSpan(showPriceByLabel, 2);
            showPriceByLabel.Text = Translate("showPriceBy", Label.TextProperty, showPriceByLabel);
            showPriceByLabel.TextColor = Color.Black;
            showPriceByLabel.FontAttributes = FontAttributes.Bold;
            showPriceByLabel.FontSize = 13;
            pricesGrid.Children.Add(showPriceByLabel);

            var pricingOptionsLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Spacing = 30,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(pricingOptionsLayout, 4);
            Grid.SetColumn(pricingOptionsLayout, 0);
            Grid.SetColumnSpan(pricingOptionsLayout, 2);
            pricingOptionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PricingOptions"));
            BindableLayout.SetItemTemplate(pricingOptionsLayout, new DataTemplate(LoadPricingOptionTemplate));
            pricesGrid.Children.Add(pricingOptionsLayout);

            content.Children.Add(pricesGrid);

            var applyButton = new Button();
            applyButton.Style = GetResource<Style>("SecondaryMainActionButtonStyle", StyleProperty, applyButton);
            applyButton.HorizontalOptions = LayoutOptions.Fill;
            applyButton.VerticalOptions = LayoutOptions.Start;
            applyButton.Text = Translate("applyUpperHeader", Button.TextProperty, applyButton);
            applyButton.SetBinding(Button.CommandProperty, new Binding("ApplyCommand"));
            applyButton.CornerRadius = 10;
            content.Children.Add(applyButton);

            var clearButton = new Button();
            clearButton.Style = GetResource<Style>("SecondarySubActionButtonStyle", StyleProperty, clearButton);
            clearButton.HorizontalOptions = LayoutOptions.Fill;
            clearButton.VerticalOptions = LayoutOptions.Start;
            clearButton.Text = Translate("clear", Button.TextProperty, clearButton);
            clearButton.SetBinding(Button.CommandProperty, new Binding("ClearCommand"));
            clearButton.CornerRadius = 10;
            content.Children.Add(clearButton);

            card.Content = content;
            Content = card;
        }

        private T GetResource<T>(string key, BindableProperty targetProperty, BindableObject target)
        {
            // The cast throws if the resource found under the key is not a T.
            return (T)new StaticResourceExtension { Key = key }
                .ProvideValue(CreateServiceProvider(targetProperty, target, this));
        }

        private string Translate(string key, BindableProperty targetProperty, BindableObject target)
        {
            return (string)new Dalberex.Modules.Vehicle.Resources.TranslateExtension { Text = key }
                .ProvideValue(CreateServiceProvider(targetProperty, target, this));
        }

        /// <summary>
        /// Callers pass the target first and its parents outward, ending with the popup, which
        /// gives extensions the parent chain.
        /// </summary>
        private IServiceProvider CreateServiceProvider(BindableProperty targetProperty, params object[] targetAndParents)
        {
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget),
                new SimpleValueTargetProvider(targetAndParents, targetProperty, Xamarin.Forms.Internals.NameScope.GetNameScope(this)));
            return serviceProvider;
        }
    }
}
