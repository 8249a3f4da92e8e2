/*
 * Wires the page's named controls to the view model by code instead of XAML markup. It covers the
 * owner rating and call action, kilometre and invoice details, the start and end inspection
 * sections with their fuel, odometer and photo carousels, and the main and support actions. Every
 * binding omits a source, so each resolves against the page's current BindingContext. The paths
 * come from nameof, so renaming a view model property updates them.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using SkiaRate;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    using CarouselView = Xamarin.Forms.CarouselView;
    public sealed partial class TripDetailsPage : ReactiveContentPage<TripDetailsPageViewModel>
    {
        /// <summary>
        /// Each call attaches one binding. Calling this a second time replaces each binding on the
        /// same property rather than adding a duplicate.
        /// </summary>
        private void InitializeTripBindings()
        {
            OwnerRating.SetBinding(RatingView.ValueProperty, nameof(TripDetailsPageViewModel.OwnerRate));

            CallOwnerTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.CallOwnerCommand));

            AutoCareInspectionLayout.SetBinding(IsVisibleProperty, nameof(TripDetailsPageViewModel.IsAutoCareInspectionAvailable));

            AlredorTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.AlredorCommand));

            AutoCareInspectionSeparator.SetBinding(IsVisibleProperty, nameof(TripDetailsPageViewModel.IsAutoCareInspectionAvailable));

            TotalKmsLabel.SetBinding(Label.TextProperty, nameof(TripDetailsPageViewModel.TotalKms));

            KmPackageLayout.SetBinding(IsVisibleProperty, nameof(TripDetailsPageViewModel.IsKmPackageChosen));

            ExtraKmsLabel.SetBinding(Label.TextProperty, nameof(TripDetailsPageViewModel.ExtraKms));

            InvoiceLinesLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(TripDetailsPageViewModel.InvoiceLines));

            // The bound property is used as the items source of a bindable layout, so whatever
            // CurrentPaymentMethod returns is rendered through the layout's item template.
            PaymentMethodLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(TripDetailsPageViewModel.CurrentPaymentMethod));

            StartInspectionLayout.SetBinding(IsVisibleProperty, nameof(TripDetailsPageViewModel.IsStartInspectionAvailable));

            FuelLevelAtStartValue.SetBinding(Label.TextProperty, nameof(TripDetailsPageViewModel.FuelLevelAtStart));

            // The dotted path reads OdometerAtStart from the object held in TripDetails. TwoWay
            // means text typed into the Entry is written back onto that same object. If
            // TripDetails is replaced and its change is notified, the binding re-resolves against
            // the new object.
            OdometerAtStartValue.SetBinding(
                Entry.TextProperty,
                $"{nameof(TripDetailsPageViewModel.TripDetails)}.{nameof(DriverTripDetails.OdometerAtStart)}",
                BindingMode.TwoWay);

            ExteriorAtStartTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.TripExteriorInspectionsAtStartCommand));

            ExteriorAtStartCarousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(TripDetailsPageViewModel.ExteriorTripInspectionsAtStart));

            // TwoWay keeps the carousel and the index in step. Swiping writes the new position to
            // the view model, and setting the index from the view model scrolls the carousel.
            ExteriorAtStartCarousel.SetBinding(CarouselView.PositionProperty, nameof(TripDetailsPageViewModel.ExteriorInspectionAtStartIndex), BindingMode.TwoWay);

            InteriorAtStartTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.TripInteriorInspectionsAtStartCommand));

            InteriorAtStartCarousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(TripDetailsPageViewModel.InteriorTripInspectionsAtStart));

            InteriorAtStartCarousel.SetBinding(CarouselView.PositionProperty, nameof(TripDetailsPageViewModel.InteriorInspectionAtStartIndex), BindingMode.TwoWay);

            EndInspectionLayout.SetBinding(IsVisibleProperty, nameof(TripDetailsPageViewModel.IsEndInspectionAvailable));

            FuelLevelAtCompleteValue.SetBinding(Label.TextProperty, nameof(TripDetailsPageViewModel.FuelLevelAtEnd));

            // Mirrors the start odometer binding, using OdometerAtComplete on the same TripDetails
            // object.
            OdometerAtCompleteValue.SetBinding(
                Entry.TextProperty,
                $"{nameof(TripDetailsPageViewModel.TripDetails)}.{nameof(DriverTripDetails.OdometerAtComplete)}",
                BindingMode.TwoWay);

            ExteriorAtCompleteTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.TripExteriorInspectionsAtCompleteCommand));

            ExteriorAtCompleteCarousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(TripDetailsPageViewModel.ExteriorTripInspectionsAtComplete));

            ExteriorAtCompleteCarousel.SetBinding(CarouselView.PositionProperty, nameof(TripDetailsPageViewModel.ExteriorInspectionAtCompleteIndex), BindingMode.TwoWay);

            InteriorAtCompleteTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.TripInteriorInspectionsAtCompleteCommand));

            InteriorAtCompleteCarousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(TripDetailsPageViewModel.InteriorTripInspectionsAtComplete));

            InteriorAtCompleteCarousel.SetBinding(CarouselView.PositionProperty, nameof(TripDetailsPageViewModel.InteriorInspectionAtCompleteIndex), BindingMode.TwoWay);

            // The main button's action, and whether it is enabled, follow whatever
            // PickUpTripCommand holds and reports.
            MainButton.SetBinding(Button.CommandProperty, nameof(TripDetailsPageViewModel.PickUpTripCommand));

            ContactUsTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TripDetailsPageViewModel.ContactSupportCommand));
        }
    }
}
