/*
 * Builds, on each call, a new view for one delivery tier: a thin separator line on top, then a
 * horizontal row with the distance on the left and the fee on the right. Both labels bind to
 * DeliveryTier properties, so they only show values once a BindingContext holding a tier is set on
 * the returned view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Linq;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.Models.AddVehicle;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using View = Xamarin.Forms.View;
    public partial class VehicleDeliveryPage : ContentPage
    {

        private static View LoadDeliveryTierTemplate()
        {
            // The fixed height of 30 holds the 1-unit separator, 5 units of spacing and the text
            // row, which leaves about 24 units for the row. Thickness(10, 2) adds 10 on the left
            // and right and 2 above and below, outside that height.
            var container = new StackLayout
            {
                HeightRequest = 30,
                Margin = new Thickness(10, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5
            };

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Color = Color.FromHex("#CCCCCC")
            };
            container.Children.Add(separator);

            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // The translated text is read once, when the view is built, and becomes the distance
            // binding's string format.
            var distanceFormat = (string)new TranslateExtension { Text = "rangeKMLabel" }.ProvideValue(null);

            var distanceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#818181"),
                FontFamily = "CircularStdBook",
                FontSize = 15
            };
            distanceLabel.SetBinding(Label.TextProperty, new Binding(nameof(DeliveryTier.DeliveryDistance), stringFormat: distanceFormat));
            row.Children.Add(distanceLabel);

            var feeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.FromHex("#818181"),
                FontFamily = "CircularStdBook",
                FontSize = 15
            };
            // This binding has no string format, so the fee shows as its bound value's plain text.
            feeLabel.SetBinding(Label.TextProperty, new Binding(nameof(DeliveryTier.DeliveryFeess)));
            row.Children.Add(feeLabel);

            container.Children.Add(row);

            return container;
        }
    }
}
