/*
 * Builds the accident-report page entirely in code: InitializeComponent sets a scrolling vertical
 * stack as the page content. Every value and action comes from bindings resolved against the
 * page's BindingContext, including labels, carousel items and positions, tap commands and a review
 * command. Service-centre and branch controls are hidden by data triggers whenever their source
 * object is null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using View = Xamarin.Forms.View;
    using CarouselView = Xamarin.Forms.CarouselView;
#pragma warning disable 612
    public sealed partial class OwnerViewingAccidentReport : ContentPage
    {
        /// <summary>
        /// Content stays empty until this runs, so it must be called before the page is shown.
        /// </summary>
        private void InitializeComponent() => Content = BuildAccidentReportLayout();

        private View BuildAccidentReportLayout()
        {
            var backButton = new ImageButton();
            backButton.SetBinding(ImageButton.CommandProperty, "GoBack");

            var fuelLevelLabel = new Label();
            fuelLevelLabel.SetBinding(Label.TextProperty, "FuelLevelAtStart");

            var odometerLabel = new Label();
            // The dotted path walks EndTrip and then Odometer, so if EndTrip is null the label
            // shows no text.
            odometerLabel.SetBinding(Label.TextProperty, "EndTrip.Odometer");

            var imagesCarousel = new CarouselView();
            var groupImageTap = new TapGestureRecognizer();
            // The recognizer sits on the carousel itself, so a tap anywhere on it runs the
            // command. The carousel's position is bound separately to ImageIndex.
            groupImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "GroupImageCommand");
            imagesCarousel.GestureRecognizers.Add(groupImageTap);
            imagesCarousel.SetBinding(ItemsView.ItemsSourceProperty, "Images");
            imagesCarousel.SetBinding(CarouselView.PositionProperty, "ImageIndex");

            var exteriorCarousel = new CarouselView();
            var exteriorTap = new TapGestureRecognizer();
            exteriorTap.SetBinding(TapGestureRecognizer.CommandProperty, "ExteriorTripInspectionsCommand");
            exteriorCarousel.GestureRecognizers.Add(exteriorTap);
            exteriorCarousel.SetBinding(ItemsView.ItemsSourceProperty, "ExteriorInspections");
            exteriorCarousel.SetBinding(CarouselView.PositionProperty, "ExteriorIndex");

            var interiorCarousel = new CarouselView();
            var interiorTap = new TapGestureRecognizer();
            interiorTap.SetBinding(TapGestureRecognizer.CommandProperty, "InteriorTripInspectionsCommand");
            interiorCarousel.GestureRecognizers.Add(interiorTap);
            interiorCarousel.SetBinding(ItemsView.ItemsSourceProperty, "InteriorInspections");
            interiorCarousel.SetBinding(CarouselView.PositionProperty, "InteriorIndex");

            var serviceCenterHeader = new Label();
            // The header has no text binding. Only its visibility depends on ServiceCenters.
            HideWhenNull(serviceCenterHeader, "ServiceCenters");

            var serviceCenterName = new Label();
            HideWhenNull(serviceCenterName, "ServiceCenters");
            serviceCenterName.SetBinding(Label.TextProperty, "ServiceCenters.Name");

            // The checkbox is disabled, so it only reflects DirectBilling and the user cannot
            // change it.
            var directBillingCheckBox = new CheckBox { IsEnabled = false };
            directBillingCheckBox.SetBinding(CheckBox.IsCheckedProperty, "DirectBilling");

            var directBillingLabel = new Label();
            // The label appears only while DirectBilling is true, matching the checkbox beside it.
            directBillingLabel.SetBinding(IsVisibleProperty, "DirectBilling");

            var cityAreaLabel = new Label();
            cityAreaLabel.SetBinding(Label.TextProperty, "CityArea");

            var branchAddressLabel = new Label();
            HideWhenNull(branchAddressLabel, "ServiceCenterBranches");
            // The trigger checks only ServiceCenterBranches. If the branch exists but its Address
            // is null, the label stays visible with no text.
            branchAddressLabel.SetBinding(Label.TextProperty, "ServiceCenterBranches.Address.Details");

            var reviewingButton = new Button();
            reviewingButton.SetBinding(Button.CommandProperty, "ReviewingCommand");

            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        fuelLevelLabel,
                        odometerLabel,
                        imagesCarousel,
                        exteriorCarousel,
                        interiorCarousel,
                        serviceCenterHeader,
                        serviceCenterName,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { directBillingCheckBox, directBillingLabel }
                        },
                        cityAreaLabel,
                        branchAddressLabel,
                        reviewingButton
                    }
                }
            };
        }

        private static void HideWhenNull(View view, string path)
        {
            // With Value null, the trigger fires while the bound value is null. For example, if
            // ServiceCenters is null, IsVisible becomes false. When ServiceCenters later gets an
            // object, the trigger deactivates and IsVisible returns to its earlier value.
            var trigger = new DataTrigger(typeof(View))
            {
                Binding = new Binding(path),
                Value = null
            };
            trigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
            // The trigger's binding uses the view's inherited BindingContext, so the path is
            // relative to the page's context.
            view.Triggers.Add(trigger);
        }
    }
#pragma warning restore 612
}
