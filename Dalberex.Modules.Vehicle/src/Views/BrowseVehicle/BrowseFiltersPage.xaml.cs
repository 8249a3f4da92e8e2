/*
 * Builds the vehicle filter page entirely in code and binds every control by property name to
 * whatever object is the page's binding context. The page shows, from top to bottom: a reset
 * button, a tappable sort row, three expandable sections for pricing, location and vehicle
 * details, and an apply button, all inside a scroll view. Each section's open state and its
 * content's visibility both bind to the same view-model flag, so the header and the body stay in
 * step. Price and year each pair two numeric entries with a range slider, bound two-way to
 * separate properties.
 */
using Dalberex.Common.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseFiltersPage : ContentPage
    {
        /// <summary>
        /// The dotted and name-based paths resolve against the binding context whenever it is set,
        /// so this can run before a view model exists. The page's Resources must already hold the
        /// "LoadDataTemplate" key, because the lookup below runs during this call.
        /// </summary>
        private void InitializeLayout()
        {
            ThisPage = this;
            // The binding is one-way, so the view model drives the page's busy state and the page
            // never writes it back.
            ThisPage.SetBinding(IsBusyProperty, nameof(BrowseFiltersPageViewModel.IsBusy), BindingMode.OneWay);

            var resetButton = new Button { Text = "Reset" };
            resetButton.SetBinding(Button.CommandProperty, nameof(BrowseFiltersPageViewModel.ResetCommand));

            var sortTap = new TapGestureRecognizer();
            sortTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BrowseFiltersPageViewModel.ChangeSelectedSortByCommand));
            var sortIcon = new Image();
            // A string path is used because it goes through SelectedSortByModel. When that object
            // is replaced and change is notified, the icon and the label below both refresh.
            sortIcon.SetBinding(Image.SourceProperty, "SelectedSortByModel.UnSelectedIcon");
            var sortLabel = new Label();
            sortLabel.SetBinding(Label.TextProperty, "SelectedSortByModel.Name");
            var sortLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { sortIcon, sortLabel }
            };
            // The tap is attached to the row rather than to the icon or label, so touching
            // anywhere in the row runs the sort command.
            sortLayout.GestureRecognizers.Add(sortTap);

            var pricingOptions = new StackLayout();
            // Each item in PricingDisplayOptions is rendered with the template built by
            // CreatePricingDisplayItemTemplate.
            BindableLayout.SetItemTemplate(pricingOptions, CreatePricingDisplayItemTemplate());
            BindableLayout.SetItemsSource(pricingOptions, null);
            pricingOptions.SetBinding(BindableLayout.ItemsSourceProperty, nameof(BrowseFiltersPageViewModel.PricingDisplayOptions));

            // Keyboard.Numeric only chooses the on-screen keyboard. Text still reaches
            // MinPriceEntryValue as a string.
            StartPrice = new LimitlessEntryExtension { Keyboard = Keyboard.Numeric };
            StartPrice.SetBinding(Entry.TextProperty, nameof(BrowseFiltersPageViewModel.MinPriceEntryValue), BindingMode.TwoWay);

            EndPrice = new LimitlessEntryExtension { Keyboard = Keyboard.Numeric };
            EndPrice.SetBinding(Entry.TextProperty, nameof(BrowseFiltersPageViewModel.MaxPriceEntryValue), BindingMode.TwoWay);

            RangeSlider = new RangeSlider();
            // The entries and the slider bind to different properties, MinPriceEntryValue against
            // MinPrice. Keeping typed text and thumb positions consistent is therefore the view
            // model's job. Dragging writes MinPrice and MaxPrice, and view-model changes move the
            // thumbs.
            RangeSlider.SetBinding(RangeSlider.LowerValueProperty, nameof(BrowseFiltersPageViewModel.MinPrice), BindingMode.TwoWay);
            RangeSlider.SetBinding(RangeSlider.UpperValueProperty, nameof(BrowseFiltersPageViewModel.MaxPrice), BindingMode.TwoWay);
            // The slider's bounds follow MinPriceSliderValue and MaxPriceSliderValue one way. The
            // lower and upper values are expected to stay within them.
            RangeSlider.SetBinding(RangeSlider.MinimumValueProperty, nameof(BrowseFiltersPageViewModel.MinPriceSliderValue));
            RangeSlider.SetBinding(RangeSlider.MaximumValueProperty, nameof(BrowseFiltersPageViewModel.MaxPriceSliderValue));

            var pricingContent = new StackLayout
            {
                Children =
                {
                    pricingOptions,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { StartPrice, EndPrice }
                    },
                    RangeSlider
                }
            };
            // This uses the same flag as the pricing Expander's two-way binding below. Collapsing
            // the header sets IsPricingOpen to false, which then hides this content.
            pricingContent.SetBinding(IsVisibleProperty, nameof(BrowseFiltersPageViewModel.IsPricingOpen));

            var citiesButton = new Button();
            citiesButton.SetBinding(Button.CommandProperty, nameof(BrowseFiltersPageViewModel.OpenCitiesCommand));
            citiesButton.SetBinding(Button.TextProperty, nameof(BrowseFiltersPageViewModel.CitiesTitle));

            var areasButton = new Button();
            areasButton.SetBinding(Button.CommandProperty, nameof(BrowseFiltersPageViewModel.OpenAreasCommand));
            areasButton.SetBinding(Button.TextProperty, nameof(BrowseFiltersPageViewModel.AreasTitle));

            var deliveryTap = new TapGestureRecognizer();
            deliveryTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BrowseFiltersPageViewModel.ChangeDeliverySelectionCommand));
            var deliveryLayout = new StackLayout();
            deliveryLayout.GestureRecognizers.Add(deliveryTap);

            var locationContent = new StackLayout
            {
                Children = { citiesButton, areasButton, deliveryLayout }
            };
            // This is paired with the location Expander through IsLocationDetailsOpen, in the same
            // way as pricing.
            locationContent.SetBinding(IsVisibleProperty, nameof(BrowseFiltersPageViewModel.IsLocationDetailsOpen));

            StartYear = new LimitlessEntryExtension { Keyboard = Keyboard.Numeric };
            StartYear.SetBinding(Entry.TextProperty, nameof(BrowseFiltersPageViewModel.MinYearEntryValue), BindingMode.TwoWay);
            EndYear = new LimitlessEntryExtension { Keyboard = Keyboard.Numeric };
            EndYear.SetBinding(Entry.TextProperty, nameof(BrowseFiltersPageViewModel.MaxYearEntryValue), BindingMode.TwoWay);
            // The year slider follows the price slider's pattern. Thumbs are two-way on MinYear
            // and MaxYear, and the bounds come one-way from the year slider values.
            RangeYearSlider = new RangeSlider();
            RangeYearSlider.SetBinding(RangeSlider.LowerValueProperty, nameof(BrowseFiltersPageViewModel.MinYear), BindingMode.TwoWay);
            RangeYearSlider.SetBinding(RangeSlider.UpperValueProperty, nameof(BrowseFiltersPageViewModel.MaxYear), BindingMode.TwoWay);
            RangeYearSlider.SetBinding(RangeSlider.MinimumValueProperty, nameof(BrowseFiltersPageViewModel.MinYearSliderValue));
            RangeYearSlider.SetBinding(RangeSlider.MaximumValueProperty, nameof(BrowseFiltersPageViewModel.MaxYearSliderValue));

            var transmissionOptions = new StackLayout();
            // The cast and indexer throw if the resource is missing or is not a DataTemplate.
            BindableLayout.SetItemTemplate(transmissionOptions, (DataTemplate)Resources["LoadDataTemplate"]);
            transmissionOptions.SetBinding(BindableLayout.ItemsSourceProperty, nameof(BrowseFiltersPageViewModel.TransmissionTypeOptions));

            // Make, model and type each get a button whose command and caption come from the view
            // model, through PickerButton.
            var vehicleDetailsContent = new StackLayout
            {
                Children =
                {
                    PickerButton(nameof(BrowseFiltersPageViewModel.OpenMakesCommand), nameof(BrowseFiltersPageViewModel.MakeTitle)),
                    PickerButton(nameof(BrowseFiltersPageViewModel.OpenModelsCommand), nameof(BrowseFiltersPageViewModel.ModelTitle)),
                    PickerButton(nameof(BrowseFiltersPageViewModel.OpenTypesCommand), nameof(BrowseFiltersPageViewModel.TypeTitle)),
                    transmissionOptions,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { StartYear, EndYear }
                    },
                    RangeYearSlider
                }
            };
            vehicleDetailsContent.SetBinding(IsVisibleProperty, nameof(BrowseFiltersPageViewModel.IsVehicleDetailsOpen));

            // The caption comes from the localized resources, while the apply action itself is
            // ApplyFilterCommand.
            var applyButton = new Button { Text = AppResource.applyUpperHeader };
            applyButton.SetBinding(Button.CommandProperty, nameof(BrowseFiltersPageViewModel.ApplyFilterCommand));

            // Child order here is the on-screen order. The ScrollView lets expanded sections grow
            // past the screen height.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        resetButton,
                        sortLayout,
                        Section(AppResource.pricing, pricingContent, nameof(BrowseFiltersPageViewModel.IsPricingOpen)),
                        Section(AppResource.carLocation, locationContent, nameof(BrowseFiltersPageViewModel.IsLocationDetailsOpen)),
                        Section(AppResource.carDetails, vehicleDetailsContent, nameof(BrowseFiltersPageViewModel.IsVehicleDetailsOpen)),
                        applyButton
                    }
                }
            };
        }

        /// <summary>
        /// Binds the command and caption one-way from the given paths. The paths are plain strings,
        /// so a wrong name leaves the button unbound without an error, and callers pass nameof
        /// values to keep them checked.
        /// </summary>
        private static Button PickerButton(string commandPath, string titlePath)
        {
            var button = new Button();
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetBinding(Button.TextProperty, titlePath);
            return button;
        }

        /// <summary>
        /// Wraps content in an Expander with a fixed text header and binds IsExpanded two-way to
        /// isOpenPath. Callers pass the same path that the content's IsVisible uses. For example,
        /// tapping the "pricing" header sets IsExpanded to false, which writes false to
        /// IsPricingOpen, which in turn hides pricingContent.
        /// </summary>
        private static Expander Section(string title, Xamarin.Forms.View content, string isOpenPath)
        {
            var section = new Expander { Header = new Label { Text = title }, Content = content };
            section.SetBinding(Expander.IsExpandedProperty, isOpenPath, BindingMode.TwoWay);
            return section;
        }
    }
}
