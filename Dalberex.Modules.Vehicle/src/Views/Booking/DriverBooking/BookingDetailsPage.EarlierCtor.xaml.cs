/*
 * Ties the enabled state of nine view-model commands to the visibility of matching page controls.
 * When the page activates, each command's CanExecute stream is observed and every emitted value is
 * passed to VisualElementUtilities.ToggleVisibility, along with one shared inactive opacity. The
 * subscriptions belong to the activation scope and end when the page deactivates.
 */
using System;
using System.Reactive.Disposables;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BookingDetailsPage : ReactiveContentPage<BookingDetailsPageViewModel>
    {
        public BookingDetailsPage()
        {
            // This must run before WhenActivated so that the XAML-named controls referenced by the
            // subscriptions already exist.
            InitializeComponent();

            // All nine ToggleVisibility calls share this value, so changing it changes the
            // inactive look of every bound control.
            double inactiveOpacity = 0.5;

            // The block runs on each activation, and its disposables are disposed on deactivation.
            // This stops the subscriptions from outliving the page and recreates them on the next
            // activation.
            this.WhenActivated(disposables =>
            {
                #region Vehicle Details
                // WhenAnyObservable follows the ViewModel property, so the subscription switches
                // to the new command's CanExecute if the view model is replaced.
                this.WhenAnyObservable(x => x.ViewModel.OpenVehicleDetails.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(OpenVehicleDetailsNameButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Driver Review command
                // The reviews button is driven by DriverReviewCommand, not by OpenVehicleDetails,
                // despite its name.
                this.WhenAnyObservable(x => x.ViewModel.DriverReviewCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(OpenVehicleDetailsReviewsButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region How Fawry Works
                this.WhenAnyObservable(x => x.ViewModel.HowFawryWorksCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(HowFawryWorksButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Retry Payment
                // RetryPaymentControl follows NagativePaymentCommand, so retry shows only while
                // that command can execute.
                this.WhenAnyObservable(x => x.ViewModel.NagativePaymentCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(RetryPaymentControl, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Extend Trip Button
                this.WhenAnyObservable(x => x.ViewModel.ExtendTripCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ExtendTripButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Go to Owner Profile
                this.WhenAnyObservable(x => x.ViewModel.GoToOwnerProfileCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(GoToOwnerProfileButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Open Facebook Profile
                this.WhenAnyObservable(x => x.ViewModel.OpenFacebookProfileCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(OpenFacebookProfileButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Open LinkedIn Profile
                this.WhenAnyObservable(x => x.ViewModel.OpenLinkedInProfileCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(OpenLinkedInProfileButton, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion

                #region Change Payment Method
                // To add another binding, give it its own block ending in DisposeWith(disposables)
                // so it is cleaned up with the rest.
                this.WhenAnyObservable(x => x.ViewModel.ChangePaymentMethodCommand.CanExecute)
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ChangePaymentMethodControl, canExecute, inactiveOpacity))
                    .DisposeWith(disposables);
                #endregion
            });
        }
    }
}
