/*
 * Wires an ongoing-trip card's child areas (header, location, payment, inspection, profile, trip
 * management) to an OnGoingTripPageViewModel through reactive subscriptions. Each command binding
 * hands that command's can-execute state to ToggleVisibility for one button, together with
 * InactiveOpacity. The value bindings copy view-model properties onto properties of the child
 * areas. Every subscription is added to the one CompositeDisposable passed in, so all of them end
 * together when it is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;
using Humanizer;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OngoingTripCard : ReactiveContentView<OnGoingTripPageViewModel>
    {
        /// <summary>
        /// Runs with the current view model and a disposable that collects each subscription made
        /// here, so the card keeps no subscriptions outside that disposable.
        /// </summary>
        protected override void WhenBindingContext(
            CompositeDisposable disposable,
            OnGoingTripPageViewModel viewModel)
        {
            // A null Details is not filtered out, so HasLocation goes back to false whenever the
            // address details become null, unlike the later bindings that drop nulls.
            viewModel.WhenAnyValue(static vm => vm.TripDetails.ServiceCenterBranchViewModel.Address.Details)
                .Subscribe(details => _header.HasLocation = details is not null)
                .DisposeWith(disposable);

            // The six location-related commands are all attached through _changeLocation, each
            // driving its own button, so disabling one command affects only that button.
            _changeLocation.WhenExecuteChanged(
                viewModel, vm => vm.OpenBrowseCarsCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenBrowseCarsButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _changeLocation.WhenExecuteChanged(
                viewModel, vm => vm.OpenEndTripInstructionCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenEndTripInstructionButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _changeLocation.WhenExecuteChanged(viewModel, vm => vm.OpenGoogleMapsForDropOffCommand,
                    canExecute => Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenGoogleMapsForDropOffButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _changeLocation.WhenExecuteChanged(viewModel, vm => vm.OpenDropOffDeliveryLocationCommand,
                    canExecute => Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenDropOffDeliveryLocationButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _changeLocation.WhenExecuteChanged(viewModel, vm => vm.OpenGoogleMapsForPickUpCommand,
                    canExecute => Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenGoogleMapsForPickUpButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _changeLocation.WhenExecuteChanged(
                viewModel, vm => vm.OpenPickupDeliveryLocationCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenPickupDeliveryLocationButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _paymentArea.WhenExecuteChanged(
                viewModel, vm => vm.CallServiceCenterCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        CallServiceCenterContactButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            // Whether the payment area is visible follows ShowPaymentArea, separately from the
            // can-execute state of the payment commands bound around it.
            viewModel.BindVisibility(_paymentArea, static vm => vm.ShowPaymentArea)
                .DisposeWith(disposable);

            _paymentArea.WhenExecuteChanged(
                viewModel, vm => vm.OpenPaymentAreaCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenPaymentAreaButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            viewModel.WhenAnyValue(static vm => vm.InvoiceLines)
                .Where(static x => x is not null)
                .Subscribe(x =>
                {
                    // The existing InvoiceLines collection is cleared and refilled in place rather
                    // than replaced, so anything bound to that collection keeps the same instance
                    // and sees every new line list in full.
                    _paymentArea.InvoiceLines.Clear();
                    x?.ForEach(p => _paymentArea.InvoiceLines.Add(p));
                })
                .DisposeWith(disposable);

            _inspectionArea.WhenExecuteChanged(
                viewModel, vm => vm.OpenInspectionAreaCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenInspectionAreaButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            // Inspection-area visibility follows ShowInspectionArea on its own, apart from whether
            // OpenInspectionAreaCommand can execute.
            viewModel.BindVisibility(_inspectionArea, static vm => vm.ShowInspectionArea)
                .DisposeWith(disposable);

            // Either property changing fires the subscription, and both values are then read fresh
            // from the view model, so the two displayed fields stay in step.
            viewModel
                .WhenAnyValue(static vm => vm.FuelLevelAtStart, static vm => vm.Odometer)
                .Subscribe(_ =>
                {
                    // The fuel level is shown as a percentage string, for example a
                    // FuelLevelAtStart of 75 becomes "75%".
                    _inspectionArea.FuelLevyValue = $"{viewModel.FuelLevelAtStart}%";
                    _inspectionArea.OddometerReadingValue = viewModel.Odometer;
                })
                .DisposeWith(disposable);

            // The emitted value is ignored and the property is read again from the view model;
            // null lists are skipped, so the area keeps its last non-null list.
            viewModel.WhenAnyValue(static vm => vm.ExteriorTripInspections)
                .Where(static x => x is not null)
                .Subscribe(_ => _inspectionArea.ExteriorTripInspections = viewModel.ExteriorTripInspections)
                .DisposeWith(disposable);

            viewModel.WhenAnyValue(static vm => vm.InteriorTripInspections)
                .Where(static x => x is not null)
                .Subscribe(_ => _inspectionArea.InteriorTripInspections = viewModel.InteriorTripInspections)
                .DisposeWith(disposable);

            // OpenOwnerProfileCommand drives three separate buttons (image, label and name), so
            // its can-execute state shows or hides all three together.
            _profile.WhenExecuteChanged(
                viewModel, static vm => vm.OpenOwnerProfileCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenOwnerProfileImageButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            // Null images are dropped, so the profile keeps showing the last non-null image
            // instead of being cleared.
            viewModel.WhenAnyValue(static vm => vm.OwnerData!.Image)
                .Where(static x => x is not null)
                .Subscribe(img => _profile.Image = img)
                .DisposeWith(disposable);

            _profile.WhenExecuteChanged(
                viewModel, static vm => vm.OpenOwnerProfileCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenOwnerProfileLabelButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            // Only names that pass HasValue reach the profile, so a name that fails the check
            // leaves the previous name in place.
            viewModel.WhenAnyValue(static vm => vm.TripDetails!.OwnerName)
                .Where(static x => x.HasValue())
                .Subscribe(name => _profile.Name = name)
                .DisposeWith(disposable);

            _profile.WhenExecuteChanged(
                viewModel, static vm => vm.OpenOwnerProfileCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        OpenOwnerProfileNameButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            _profile.WhenExecuteChanged(
                viewModel, vm => vm.CallOwnerCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        CallOwnerButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);

            // Support contact is the only command bound through _tripManagement, and it toggles
            // ContactSupportButton with the same inactive opacity as the other buttons.
            _tripManagement.WhenExecuteChanged(
                viewModel, vm => vm.ContactSupportCommand, canExecute =>
                    Core.FE.XAM.Utilities.VisualElementUtilities.ToggleVisibility(
                        ContactSupportButton, canExecute, InactiveOpacity))
                .DisposeWith(disposable);
        }
    }
}
