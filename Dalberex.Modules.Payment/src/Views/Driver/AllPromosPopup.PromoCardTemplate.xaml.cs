/*
 * Builds a promo card view in code for a list item and returns it as a plain object. The root is a
 * two-column grid with a TouchEffect whose command is bound to OpenPromoDetailsCommand on the
 * nearest ancestor whose binding context is an AllPromosPopupViewModel. The tapped item itself is
 * passed as the command parameter. The left rounded panel shows three reward spans, and the right
 * panel stacks a description, a code line and an expiry row with an arrow. Colours and the date
 * converter come from application resources through GetResource, which returns null when a key is
 * absent.
 */
using System;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.ViewModels.Driver;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Core.FE.XAM.Extensions.Markup;
using Xamarin.CommunityToolkit.Effects;

namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AllPromosPopup : PopupPage
    {
        private sealed partial class af
        {
            internal object LoadDataTemplate()
            {
                // Both rounded panels use this same background colour.
                var cardBackground = new Color(0.9686274528503418, 0.9686274528503418, 0.9686274528503418, 1.0);
                // If the resource is missing or is not a Color, the pattern match fails and
                // Color.Default is used instead, so the labels and the arrow still build.
                var primaryColor = GetResource("PrimaryColor") is Color color ? color : Color.Default;

                // With star widths of 1 and 2, a 300-unit-wide card splits into a 100-unit reward
                // panel and a 200-unit details panel.
                var __rootView = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start,
                    RowSpacing = 0.0,
                    ColumnSpacing = 0.0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                    }
                };
                // The card's own binding context is the promo item, which has no such command, so
                // the binding searches up the visual tree for an ancestor whose BindingContext is
                // the popup view model.
                __rootView.SetBinding(TouchEffect.CommandProperty, new Binding(
                    "OpenPromoDetailsCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AllPromosPopupViewModel))));
                // The path "." binds the whole item, so the command receives the promo object that
                // was tapped.
                __rootView.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                __rootView.SetValue(TouchEffect.NativeAnimationProperty, true);

                var __pancakeView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    BackgroundColor = cardBackground,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    CornerRadius = new CornerRadius(15)
                };
                // No row is set, so the panel stays in row 0, the grid's only implicit row.
                Grid.SetColumn(__pancakeView, 0);

                // The three reward strings render as one centred label, and only the middle span
                // is bold.
                var __firstSpan = new Span();
                __firstSpan.SetBinding(Span.TextProperty, "FirstRewardString");
                var __secondSpan = new Span { FontAttributes = FontAttributes.Bold };
                __secondSpan.SetBinding(Span.TextProperty, "SecondRewardString");
                var __thirdSpan = new Span();
                __thirdSpan.SetBinding(Span.TextProperty, "ThirdRewardString");

                var __firstLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = primaryColor,
                    FontFamily = "CircularStdMedium",
                    FontSize = 20.0,
                    FormattedText = new FormattedString { Spans = { __firstSpan, __secondSpan, __thirdSpan } }
                };
                __pancakeView.Content = __firstLabel;
                __rootView.Children.Add(__pancakeView);

                var __secondPancakeView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    BackgroundColor = cardBackground,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    CornerRadius = new CornerRadius(15)
                };
                Grid.SetColumn(__secondPancakeView, 1);

                var __secondLayout = new StackLayout
                {
                    Margin = new Thickness(15.0, 10.0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Spacing = 10.0
                };

                var __description = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    FontFamily = "CircularStdMedium",
                    FontSize = 14.0
                };
                __description.SetBinding(Label.TextProperty, "Description");
                __secondLayout.Children.Add(__description);

                // ProvideValue is called once while the view is built, so this span holds a fixed
                // string; the cast throws if the result is neither a string nor null.
                var __codeTitleSpan = new Span
                {
                    Text = (string)new TranslateExtension { Text = "codeListText" }.ProvideValue(null)
                };
                var __codeSpan = new Span();
                __codeSpan.SetBinding(Span.TextProperty, "Code");

                var __codeTextLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = primaryColor,
                    FontFamily = "CircularStdMedium",
                    FontSize = 14.0,
                    FormattedText = new FormattedString { Spans = { __codeTitleSpan, __codeSpan } }
                };
                __secondLayout.Children.Add(__codeTextLabel);

                var __expiryLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0.0,
                    Orientation = StackOrientation.Horizontal
                };

                var __expiresOnSpan = new Span
                {
                    Text = (string)new TranslateExtension { Text = "expiresOnText" }.ProvideValue(null)
                };
                var __expiryDateSpan = new Span();
                // If the converter resource is missing, the converter is null and the binding
                // applies no conversion; the format string reaches the converter only as its
                // parameter.
                __expiryDateSpan.SetBinding(Span.TextProperty, new Binding(
                    "ExpiryDate",
                    converter: GetResource("DateTimeFormatterConverter") as IValueConverter,
                    converterParameter: "{0: MMM, dd, yyyy}"));

                // StartAndExpand lets the date label take the row's spare width, which pushes the
                // arrow image to the far end.
                var __expiryDate = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = new Color(0.6039215922355652, 0.6039215922355652, 0.6039215922355652, 1.0),
                    FontFamily = "CircularStdMedium",
                    FontSize = 14.0,
                    FormattedText = new FormattedString { Spans = { __expiresOnSpan, __expiryDateSpan } }
                };
                __expiryLayout.Children.Add(__expiryDate);

                // Both arrow glyphs are set on the extension through its Ltr and Rtl properties,
                // and its result is read once at build time when the image source is created.
                var __glyph = new TranslateInputExtension();
                __glyph.SetValue(TranslateInputExtension.LtrObjectProperty, "→");
                __glyph.SetValue(TranslateInputExtension.RtlObjectProperty, "←");

                // The 18-unit image box holds a 12-size font glyph, and AspectFit scales it
                // without cropping.
                var __arrowImage = new Image
                {
                    WidthRequest = 18.0,
                    HeightRequest = 18.0,
                    Margin = new Thickness(10.0, 0.0),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        FontFamily = "FA-R",
                        Glyph = (string)((IMarkupExtension)__glyph).ProvideValue(null),
                        Size = 12.0,
                        Color = primaryColor
                    },
                    Aspect = Aspect.AspectFit
                };
                __expiryLayout.Children.Add(__arrowImage);

                // The expiry row is added after the description and code labels, so it sits last
                // in the vertical stack.
                __secondLayout.Children.Add(__expiryLayout);
                __secondPancakeView.Content = __secondLayout;
                __rootView.Children.Add(__secondPancakeView);

                // The spans and labels hold only bindings at this point; they show data once a
                // BindingContext reaches them.
                return __rootView;
            }

            private static object GetResource(string key)
            {
                // Starting from null means a missing key, a null Application.Current or null
                // Resources all yield null, because the null-conditional operator skips
                // TryGetValue entirely.
                object value = null;
                Application.Current?.Resources?.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
