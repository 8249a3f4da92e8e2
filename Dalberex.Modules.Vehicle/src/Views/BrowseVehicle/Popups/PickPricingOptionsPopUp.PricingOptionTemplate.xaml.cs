/*
 * Builds the row view for each pricing option in the pick-pricing popup, entirely in code. The
 * grid pairs a status icon with the option's name, both bound to the item placed in the row's
 * binding context. Tapping the row sends that item to the popup view model's price-display
 * command, found through an ancestor binding. The icon follows the item's IsSelected value through
 * data triggers.
 */
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public sealed partial class PickPricingOptionsPopUp : PickPricingOptionsPopUpBase
    {
        #region -- Private methods

        /// <summary>
        /// Each call creates a new image, label and grid, so every row gets its own view tree
        /// instead of sharing one instance. The bindings have no source of their own and resolve
        /// once the row receives its item as binding context.
        /// </summary>
        private object LoadPricingOptionTemplate()
        {
            // Checkbox selected Image
            var image = new Image
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Source = new FontImageExtension
                {
                    FontFamily = "FA-R",
                    Size = 18,
                    Color = Color.Black,
                    Glyph = "●",
                }.ProvideValue(null),
                Triggers =
                {
                    new DataTrigger(typeof(Image))
                    {
                        // This trigger and the one after it set the image source from IsSelected,
                        // one for each value. When neither matches, the image keeps the default
                        // source set above.
                        Binding = new Binding("IsSelected"),
                        Value = "True",
                        Setters =
                        {
                            new Setter
                            {
                                // The selected state uses a different glyph and takes its colour
                                // from the application's PrimaryColor resource. That lookup runs
                                // when the template is built, so the resource must already be
                                // registered by then.
                                Property = Image.SourceProperty,
                                Value = new FontImageExtension
                                {
                                    FontFamily = "FA-R",
                                    Size = 18,
                                    Color = (Color)Application.Current.Resources["PrimaryColor"],
                                    Glyph = "\uF192",
                                }.ProvideValue(null),
                            },
                        },
                    },
                    new DataTrigger(typeof(Image))
                    {
                        Binding = new Binding("IsSelected"),
                        Value = "False",
                        Setters =
                        {
                            new Setter
                            {
                                // This is the same source as the default one above, so switching
                                // back to unselected restores the original look.
                                Property = Image.SourceProperty,
                                Value = new FontImageExtension
                                {
                                    FontFamily = "FA-R",
                                    Size = 18,
                                    Color = Color.Black,
                                    Glyph = "●",
                                }.ProvideValue(null),
                            },
                        },
                    },
                },
            };
            // Places the icon in the only row, in the fixed 50-unit first column. This keeps the
            // labels lined up across rows.
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);

            // Name Label
            var label = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#363636"),
                FontFamily = "CircularStdMedium",
                FontSize = 14,
            };
            // The label goes in the auto-sized second column, so the grid grows with the name's
            // length.
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            // The item type is expected to expose Name, as in CheckedModel.
            label.SetBinding(Label.TextProperty, nameof(CheckedModel.Name));

            // Tap Reveal
            var grid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                Children =
                {
                    image,
                    label,
                },
            };
            // This binding skips the row's own context, which is the item, and looks upward for
            // the nearest ancestor whose binding context is the popup view model.
            grid.SetBinding(TouchEffect.CommandProperty, new Binding(nameof(PickPricingOptionsPopUpViewModel.ChangeSelectedPriceDisplayCommand), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PickPricingOptionsPopUpViewModel))));
            // The "." path passes the whole bound item as the command parameter.
            grid.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
            TouchEffect.SetNativeAnimation(grid, true);

            // The grid is the template's root, so the touch effect covers the whole row.
            return grid;
        }

        #endregion
    }
}
