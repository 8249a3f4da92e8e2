/*
 * Builds the item template for the pricing display choices on the browse filters page, drawn as a
 * radio-button row. Each item becomes a two-column grid holding a radio image and the item's name.
 * A tap runs a command found on the nearest ancestor whose binding context is a
 * BrowseFiltersPageViewModel, passing the item itself. The view model is then expected to flip
 * IsSelected, which the image's data triggers observe to swap between selected and unselected
 * images.
 */
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CheckedModel = Dalberex.Modules.Vehicle.Models.Filters.CheckedModel;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BrowseFiltersPage : ContentPage
    {
        /// <summary>
        /// Static, so it uses no page state; all data comes from each item's binding context.
        /// </summary>
        private static DataTemplate CreatePricingDisplayItemTemplate()
        {
            // The factory lambda runs once per rendered item, so every item gets its own grid,
            // image, triggers and label.
            return new DataTemplate(() =>
            {
                // The fixed 50-unit first column keeps the radio image aligned across rows, while
                // the Auto column sizes to the name text.
                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                // A relative ancestor source is needed because the grid's own binding context is
                // the item, not the page's view model.
                grid.SetBinding(TouchEffect.CommandProperty, new Binding(
                    "ChangeSelectedPricingDisplayCommand",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(BrowseFiltersPageViewModel))));
                // Binding to "." hands the whole item object to the command, not one of its
                // properties.
                grid.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                grid.SetValue(TouchEffect.NativeAnimationProperty, true);

                // The Source here is the image shown until a trigger applies.
                var radioImage = new Image
                {
                    WidthRequest = 18,
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Source = "unselected_radio_button"
                };
                Grid.SetRow(radioImage, 0);
                Grid.SetColumn(radioImage, 0);

                // When IsSelected matches "True", this trigger replaces the source with the
                // selected image.
                var selectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding(nameof(CheckedModel.IsSelected)),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = (ImageSource)"selected_radio_button"
                });
                radioImage.Triggers.Add(selectedTrigger);

                // A second trigger sets the unselected image explicitly when IsSelected matches
                // "False".
                var unselectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding(nameof(CheckedModel.IsSelected)),
                    Value = "False"
                };
                unselectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = (ImageSource)"unselected_radio_button"
                });
                radioImage.Triggers.Add(unselectedTrigger);

                grid.Children.Add(radioImage);

                var nameLabel = new Label
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#363636"),
                    FontFamily = "CircularStdMedium",
                    FontSize = 14
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                // Shows each item's Name next to its radio image.
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CheckedModel.Name)));

                grid.Children.Add(nameLabel);

                // The grid is the template's root view for each item.
                return grid;
            });
        }
    }
}
