/*
 * Connects the owner's start-trip page controls to whatever BindingContext the page receives,
 * using string property paths set in code. The constructor builds the named controls and then
 * attaches the bindings. One helper gives each inspection image its source path and a tap command.
 * Binding paths are not checked at compile time, so a misspelled path leaves that control unbound
 * rather than throwing.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using View = Xamarin.Forms.View;
    using CarouselView = Xamarin.Forms.CarouselView;
    public partial class OwnerStartTripPage : ContentPage
    {
        public OwnerStartTripPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the named controls it binds are only
            // created there.
            SetUpBindings();
            this.BackgroundColor = Color.Transparent;
        }

        private void SetUpBindings()
        {
            BackButton.SetBinding(Button.CommandProperty, "GoBack");
            fuelSlider.SetBinding(Slider.ValueProperty, "FuelLevelLevelAtStart");
            Odometer.SetBinding(Label.TextProperty, "OwnerTripDetails.OdometerAtStart");

            BindInspectionImage(Dashboard, "OwnerTripDetails.VehicleDashBoardImageAtStart");
            BindInspectionImage(Front, "OwnerTripDetails.VehicleFrontImageAtStart");
            BindInspectionImage(Left, "OwnerTripDetails.VehicleLeftImageAtStart");
            BindInspectionImage(Right, "OwnerTripDetails.VehicleRightImageAtStart");
            BindInspectionImage(Back, "OwnerTripDetails.VehicleBackImageAtStart");
            BindInspectionImage(Roof, "OwnerTripDetails.VehicleRoofImageAtStart");

            ExteriorInspectionsButton.SetBinding(Button.CommandProperty, "ExteriorTripInspectionsCommand");
            ExteriorCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "ExteriorTripInspections");
            // The carousel's current item follows the ExteriorIndex property, so the view model
            // can read or move the displayed exterior inspection.
            ExteriorCollectionView.SetBinding(CarouselView.PositionProperty, "ExteriorIndex");

            InteriorInspectionsButton.SetBinding(Button.CommandProperty, "InteriorTripInspectionsCommand");
            InteriorCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "InteriorTripInspections");
            InteriorCollectionView.SetBinding(CarouselView.PositionProperty, "InteriorIndex");

            PickUpCarButton.SetBinding(Button.CommandProperty, "PickUpCarCommand");
            RejectButton.SetBinding(Button.CommandProperty, "RejectCommand");
            RetryButton.SetBinding(Button.CommandProperty, "RetryCommand");
        }

        private static void BindInspectionImage(View image, string path)
        {
            image.SetBinding(Image.SourceProperty, path);
            var tap = new TapGestureRecognizer();
            // All six images bind the same command name and set no CommandParameter, so the
            // command receives no image-specific argument.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ViewItemsDetailsCommand");
            image.GestureRecognizers.Add(tap);
        }
    }
}
