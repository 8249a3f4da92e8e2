/*
 * Builds one list row for an address: a 35-unit-high grid whose tap runs the page view model's
 * AddressSelectedCommand with the row's item as the parameter, showing that item's Detail text
 * beside a fixed location icon.
 */
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class ChooseCarLocation : ContentPage
    {
        private static object CreateAddressCell()
        {
            var addressGrid = new Grid
            {
                HeightRequest = 35,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(50) }
                }
            };

            var tapGesture = new TapGestureRecognizer();
            // The row's own binding context is the address item, so the command is looked up on
            // the nearest ancestor whose binding context is a ChooseCarLocationViewModel.
            tapGesture.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding(
                    "AddressSelectedCommand",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(ChooseCarLocationViewModel))));
            // The "." path passes the whole bound item, not one of its properties.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            addressGrid.GestureRecognizers.Add(tapGesture);

            var detailLabel = new Label
            {
                TextColor = Color.FromRgb(106, 106, 106),
                FontSize = 12
            };
            // No row definitions exist, so row 0 is the grid's single implicit row.
            Grid.SetRow(detailLabel, 0);
            Grid.SetColumn(detailLabel, 0);
            detailLabel.SetBinding(Label.TextProperty, nameof(AddressDetail.Detail));
            addressGrid.Children.Add(detailLabel);

            var locationIcon = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "red_location_icon",
                Aspect = Aspect.AspectFit
            };
            // Column 1 is the fixed 50-unit column.
            Grid.SetColumn(locationIcon, 1);
            addressGrid.Children.Add(locationIcon);

            return new ViewCell { View = addressGrid };
        }
    }
}
