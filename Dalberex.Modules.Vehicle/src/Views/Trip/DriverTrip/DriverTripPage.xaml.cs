/*
 * Binds a driver's trip tab page to its view model, all within the constructor. One combined watch
 * of five view-model flags sets which guest prompts, empty-state visuals and lists are visible,
 * while three matching chains update the tab buttons from the tab-change command's CanExecute.
 * List taps, selections and pull-to-refresh become view-model commands, and every subscription is
 * added to ViewBindings.
 */
using System;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Xamarin.Forms;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Dalberex.Modules.Vehicle.ViewModels.Observables;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverTripPage : ReactiveTabbedContentPage<DriverTripPageViewModel>
    {
        public DriverTripPage()
        {
            // Must run first, because the named controls used below are created here.
            InitializeComponent();

            // Read once and shared by the three tab-button chains; the cast throws if the resource
            // is not a double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // Emits all five current values together whenever any one changes, so each visibility
            // rule below sees one consistent state.
            this.WhenAnyValue(
               x => x.ViewModel.IsGuest,
               x => x.ViewModel.HasRequests,
               x => x.ViewModel.IsRequestsSelected,
               x => x.ViewModel.HasTrips,
               x => x.ViewModel.IsTripSelected)
               .Subscribe(changed =>
               {
                   var (isGuest, hasRequests, isRequestsSelected, hasTrips, isTripSelected) = changed;

                   GuestInfoLabel.IsVisible = isGuest;
                   GoToLoginButton.IsVisible = isGuest;
                   GoToRegistrationButton.IsVisible = isGuest;

                   // For example, a non-guest with no requests but some trips gives false, so the
                   // empty state stays hidden.
                   var display = isGuest || (!hasRequests && !hasTrips);
                   NoTripsImage.IsVisible = display;
                   NoTripsLabel.IsVisible = display;

                   // A list shows only when its own flag alone is set: with both selection flags
                   // true, or both false, neither list is visible.
                   RequestsList.IsVisible = !isGuest && isRequestsSelected && !isTripSelected;
                   TripsList.IsVisible = !isGuest && isTripSelected && !isRequestsSelected;
               })
               .DisposeWith(ViewBindings);

            // StartWith(true) sets the button before CanExecute first reports, and
            // DistinctUntilChanged skips repeats; the two chains below do the same for the other
            // buttons.
            this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand.CanExecute)
               .StartWith(true)
               .DistinctUntilChanged()
               .Subscribe(canExecute => PendingRequestsButton.ToggleVisibility(canExecute, inactiveOpacity))
               .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand.CanExecute)
               .StartWith(true)
               .DistinctUntilChanged()
               .Subscribe(canExecute => AcceptedRequestsButton.ToggleVisibility(canExecute, inactiveOpacity))
               .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand.CanExecute)
               .StartWith(true)
               .DistinctUntilChanged()
               .Subscribe(canExecute => UpcomingTripsButton.ToggleVisibility(canExecute, inactiveOpacity))
               .DisposeWith(ViewBindings);


            // from here handles the ListView related
            RequestsList.Events().ItemTapped
               .Select(x => x.Item as BookingDriver)
               .ObserveOn(RxApp.MainThreadScheduler)
               .InvokeCommand(this, x => x.ViewModel.RequestSelectedCommand)
               .DisposeWith(ViewBindings);

            // Clearing SelectedItem after each selection leaves no row highlighted.
            RequestsList.Events().ItemSelected
               .Select(_ => Unit.Default)
               .ObserveOn(RxApp.MainThreadScheduler)
               .Subscribe(_ => RequestsList.SelectedItem = null)
               .DisposeWith(ViewBindings);

            // Unlike the tap chains, refresh goes to the command without moving to the main
            // thread.
            RequestsList.Events().Refreshing
               .Select(_ => Unit.Default)
               .InvokeCommand(this, x => x.ViewModel.RefreshRequestsCommand)
               .DisposeWith(ViewBindings);


            // The as cast turns a tapped item of another type into null, which the command then
            // receives.
            TripsList.Events().ItemTapped
               .Select(x => x.Item as BaseTripsObservable)
               .ObserveOn(RxApp.MainThreadScheduler)
               .InvokeCommand(this, x => x.ViewModel.TripSelectedCommand)
               .DisposeWith(ViewBindings);

            TripsList.Events().ItemSelected
               .Select(_ => Unit.Default)
               .ObserveOn(RxApp.MainThreadScheduler)
               .Subscribe(_ => TripsList.SelectedItem = null)
               .DisposeWith(ViewBindings);

            TripsList.Events().Refreshing
               .Select(_ => Unit.Default)
               .InvokeCommand(this, x => x.ViewModel.RefreshTripsCommand)
               .DisposeWith(ViewBindings);
        }
    }
}
