/*
 * Builds the delivery page's controls in code and binds their values, visibility and commands by
 * property name to the binding context.
 */
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class VehicleDeliveryPage : ContentPage
    {
        private SfRangeSlider range;

        /// <summary>
        /// Next and Update bind IsVisible to IsUserEditing, one of them inverted, so only one
        /// button shows.
        /// </summary>
        private void InitializeComponent()
        {
            var previousNavTap = new TapGestureRecognizer();
            previousNavTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBack");
            var previousNavImage = new Image();
            previousNavImage.GestureRecognizers.Add(previousNavTap);

            var finishLaterButton = new Button { Text = Dalberex.Modules.Vehicle.Resources.AppResource.finishLaterText };
            finishLaterButton.SetBinding(Button.CommandProperty, "FinishLaterCommand");

            var addCarLocationImageTap = new TapGestureRecognizer();
            addCarLocationImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenChooseCarLocationCommand");
            var addCarLocationImage = new Image { Source = "pin.png" };
            addCarLocationImage.GestureRecognizers.Add(addCarLocationImageTap);

            var addCarLocationEntry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            addCarLocationEntry.SetBinding(Entry.TextProperty, "ViewedAddress", BindingMode.TwoWay);

            var cityAndLocationFrame = new Frame();
            cityAndLocationFrame.SetBinding(VisualElement.IsVisibleProperty, "IsCityAndLocationMissing");

            var isDeliveryEnabled = new Switch();
            isDeliveryEnabled.SetBinding(Switch.IsToggledProperty, "IsDeliveryEnabled", BindingMode.TwoWay);

            var deliveryStack = new StackLayout();
            deliveryStack.SetBinding(VisualElement.IsVisibleProperty, "IsDeliveryEnabled");

            var lessKmLabel = new Label();
            lessKmLabel.SetBinding(Label.TextProperty, "MinDeliveryKMs", stringFormat: "{0} " + Translations.Kms);

            var moreKmLabel = new Label();
            moreKmLabel.SetBinding(Label.TextProperty, "MaxDeliveryKMs", stringFormat: "{0} " + Translations.Kms);

            var priceLabel = new Label();
            priceLabel.SetBinding(Label.TextProperty, "SelectedDeliveryValue", stringFormat: "{0} " + Translations.KwdPerKm);

            range = new SfRangeSlider();
            range.SetBinding(SfRangeSlider.MinimumProperty, "MinDeliveryKMs");
            range.SetBinding(SfRangeSlider.ValueProperty, "SelectedDeliveryValue", BindingMode.TwoWay);
            range.SetBinding(SfRangeSlider.MaximumProperty, "MaxDeliveryKMs");

            deliveryStack.Children.Add(lessKmLabel);
            deliveryStack.Children.Add(moreKmLabel);
            deliveryStack.Children.Add(priceLabel);
            deliveryStack.Children.Add(range);

            var tieredPriceView = new CollectionView { ItemTemplate = new DataTemplate(LoadDeliveryTierTemplate) };
            tieredPriceView.SetBinding(ItemsView.ItemsSourceProperty, "DeliveryTiers");

            var nextButton = new Button { Text = Dalberex.Modules.Vehicle.Resources.AppResource.next };
            nextButton.SetBinding(VisualElement.IsVisibleProperty, "IsUserEditing", converter: new InvertedBoolConverter());
            nextButton.SetBinding(Button.CommandProperty, "NextCommand");

            var updateButton = new Button { Text = Dalberex.Modules.Vehicle.Resources.AppResource.update };
            updateButton.SetBinding(VisualElement.IsVisibleProperty, "IsUserEditing");
            updateButton.SetBinding(Button.CommandProperty, "UpdateCommand");

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { previousNavImage, finishLaterButton }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { addCarLocationEntry, addCarLocationImage }
                        },
                        cityAndLocationFrame,
                        isDeliveryEnabled,
                        deliveryStack,
                        tieredPriceView,
                        nextButton,
                        updateButton
                    }
                }
            };
        }
    }
}
