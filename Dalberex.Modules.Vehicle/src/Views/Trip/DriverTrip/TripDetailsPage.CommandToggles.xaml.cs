/*
 * Supplies part of the trip details page: a data template that shows whatever object it is bound
 * to inside a view filling the available space, a helper that wires two buttons to commands on the
 * page's view model by property name, and one toggle method per named page button. Each toggle
 * passes its button, a can-execute flag and an inactive opacity to
 * VisualElementUtilities.ToggleVisibility, so every button goes through the same shared helper.
 */
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class TripDetailsPage : ReactiveContentPage<TripDetailsPageViewModel>
    {
        private static DataTemplate CreateViewModelContentTemplate() => new DataTemplate(() =>
        {
            var content = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The path "." binds Content to the whole binding context rather than to one of its
            // properties, so the item the template is applied to becomes the displayed content.
            content.SetBinding(ContentView.ContentProperty, new Binding("."));
            return content;
        });

        private static void BindTripCommands(Button contactUsButton, Button cancelTripButton)
        {
            // These bindings name a path but no source, so they resolve against each button's
            // binding context; the commands only take effect once that context is a
            // TripDetailsPageViewModel. Using nameof keeps each path in step if the property is
            // renamed.
            contactUsButton.SetBinding(Button.CommandProperty, nameof(TripDetailsPageViewModel.ContactUsCommand));
            cancelTripButton.SetBinding(Button.CommandProperty, nameof(TripDetailsPageViewModel.CancelTripCommand));
        }

        /// <summary>
        /// The toggle methods differ only in their target button; both arguments are passed through
        /// unchanged.
        /// </summary>
        private void ToggleOpenVehicleDetailsNameButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenVehicleDetailsNameButton, canExecute, inactiveOpacity);

        private void ToggleOpenVehicleDetailsReviewsButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenVehicleDetailsReviewsButton, canExecute, inactiveOpacity);

        private void ToggleOpenPickupDeliveryLocationButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenPickupDeliveryLocationButton, canExecute, inactiveOpacity);

        private void ToggleOpenGoogleMapsForPickUpButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenGoogleMapsForPickUpButton, canExecute, inactiveOpacity);

        private void ToggleOpenDropOffDeliveryLocationButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenDropOffDeliveryLocationButton, canExecute, inactiveOpacity);

        private void ToggleOpenGoogleMapsForDropOffButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(OpenGoogleMapsForDropOffButton, canExecute, inactiveOpacity);

        private void ToggleGoToOwnerProfileButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(GoToOwnerProfileButton, canExecute, inactiveOpacity);

        private void ToggleCallOwnerButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(CallOwnerButton, canExecute, inactiveOpacity);

        private void ToggleAlredorButton(bool canExecute, double inactiveOpacity) =>
            VisualElementUtilities.ToggleVisibility(AlredorButton, canExecute, inactiveOpacity);
    }
}
