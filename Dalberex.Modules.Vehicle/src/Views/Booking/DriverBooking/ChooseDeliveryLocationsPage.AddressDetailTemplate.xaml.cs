/*
 * Builds in code the row shown for each address detail. Each row is a ViewCell holding a
 * two-column grid. The first column has a grey label bound to the item's Detail, and the second
 * has a fixed-width icon drawn from a font glyph. Tapping the row runs the page view model's
 * AddressSelectedCommand with the row's item as its parameter. Colours and the icon size come from
 * application resources.
 */
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlFilePath("Views\\Booking\\DriverBooking\\ChooseDeliveryLocationsPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ChooseDeliveryLocationsPage : Core.FE.XAM.Pages.Reactive.ReactiveContentPage<ChooseDeliveryLocationsPageViewModel>
    {
        private sealed partial class AddressDetailTemplate
        {
            /// <summary>
            /// Each call creates a new ViewCell with its own grid, label and image, so no view
            /// instance is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Values are read by key and unboxed by the casts below, so a key holding a value
                // of another type throws InvalidCastException.
                var resources = Application.Current.Resources;

                var grid = new Grid
                {
                    BackgroundColor = (Color)resources["MainBackgroundColor"],
                    HeightRequest = 35d,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    RowSpacing = 10d,
                    ColumnSpacing = 0d
                };
                // The row's own BindingContext is the address item, so the command is found on the
                // nearest ancestor whose BindingContext is a ChooseDeliveryLocationsPageViewModel.
                grid.SetBinding(
                    TouchEffect.CommandProperty,
                    new Binding(
                        "AddressSelectedCommand",
                        source: new RelativeBindingSource(
                            RelativeBindingSourceMode.FindAncestorBindingContext,
                            typeof(ChooseDeliveryLocationsPageViewModel))));
                // The "." path passes the whole bound item, not one property, to the command.
                grid.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                grid.SetValue(TouchEffect.NativeAnimationProperty, true);
                // The star column takes the width left after the fixed column, so a 300-unit row
                // gives the label 250 and the icon 50.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50d) });

                var detailLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromRgb(106, 106, 106),
                    FontSize = 12d
                };
                // Both children sit in the grid's only, implicit row.
                Grid.SetRow(detailLabel, 0);
                Grid.SetColumn(detailLabel, 0);
                detailLabel.SetBinding(Label.TextProperty, new Binding(nameof(AddressDetail.Detail)));
                grid.Children.Add(detailLabel);

                // The same size sets both the image box and the glyph size, so the icon fills its
                // box.
                var backImageSize = (double)resources["BackImageSize"];
                var locationImage = new Image
                {
                    WidthRequest = backImageSize,
                    HeightRequest = backImageSize,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        FontFamily = "FA-S",
                        Glyph = "\uF124",
                        Size = backImageSize,
                        Color = (Color)resources["PrimaryColor"]
                    },
                    Aspect = Aspect.AspectFit
                };
                Grid.SetColumn(locationImage, 1);
                grid.Children.Add(locationImage);

                // The grid is wrapped in a ViewCell so it can be used as a list cell.
                return new ViewCell { View = grid };
            }
        }
    }
}
