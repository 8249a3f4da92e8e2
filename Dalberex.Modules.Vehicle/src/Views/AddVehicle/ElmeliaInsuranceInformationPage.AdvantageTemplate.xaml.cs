/*
 * Defines a reusable template for a list of advantages, where each item is shown as a horizontal
 * row with a green check glyph followed by centered text bound to the item itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public sealed partial class ElmeliaInsuranceInformationPage : ContentPage
    {
        private static DataTemplate CreateInsuranceAdvantageTemplate()
        {
            // The factory lambda runs once for each displayed item, so each row gets its own icon,
            // label and layout rather than sharing view instances.
            return new DataTemplate(() =>
            {
                var checkIcon = new Image
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Source = new FontImageSource
                    {
                        FontFamily = "FA-R",
                        Glyph = "\u2713",
                        Size = 14d,
                        Color = Color.FromRgb(49, 193, 88)
                    }
                };

                var advantageLabel = new Label
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    FontFamily = "CircularStdBook",
                    FontSize = 12d,
                    LineHeight = 1.5d,
                    CharacterSpacing = 0.36d
                };
                // The path "." binds Text to the whole binding context, so each item in the bound
                // collection is the text shown rather than an object with a named property.
                advantageLabel.SetBinding(Label.TextProperty, ".");

                var itemLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0),
                    Spacing = 5d,
                    Orientation = StackOrientation.Horizontal
                };
                // The order of the adds sets the left-to-right order, so the icon sits before the
                // text, 5 units apart.
                itemLayout.Children.Add(checkIcon);
                itemLayout.Children.Add(advantageLabel);

                return itemLayout;
            });
        }
    }
}
