/*
 * Wires the driver trip page to its view model each time the page is activated. One combined
 * subscription decides whether the guest prompts, the empty-state image and label, and the
 * requests or trips list are visible. The three tab buttons are dimmed whenever the tab-change
 * command cannot execute. Each list has its items, refresh flag and refresh command bound one way,
 * and a tapped row is passed to the view model's selection command. Every binding and subscription
 * is added to the activation disposables, so it ends when the page deactivates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.Passenger;
using Dalberex.Common;
using Xamarin.Essentials;
using Dalberex.Modules.Vehicle.Views.Trip.Passenger;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverTripPage : ReactiveTabbedContentPage<DriverTripPageViewModel>
    {
        protected override void OnBindingContextChanged()
        {
            // WhenActivated runs this block on each activation and disposes everything added to
            // disposables on deactivation, so subscriptions from an earlier visit do not pile up.
            this.WhenActivated(disposables =>
            {
                this.WhenAnyValue(
                    x => x.ViewModel.IsGuest,
                    x => x.ViewModel.IsBusy,
                    x => x.ViewModel.IsRequestsMode,
                    x => x.ViewModel.HasItems,
                    x => x.ViewModel.IsTripsMode)
                    .Subscribe(changed =>
                    {
                        // The five watched values arrive as one tuple, which is unpacked here so
                        // that a change to any one of them recomputes all the visibility flags
                        // together.
                        if (changed is var (isGuest, isBusy, requestsMode, hasItems, tripsMode))
                        {
                            GuestInfoLabel.IsVisible = isGuest;
                            GoToLoginButton.IsVisible = isGuest;
                            GoToRegistrationButton.IsVisible = isGuest;

                            // Example: a signed-in user who is not busy and has no items sees the
                            // empty state, but the same user while busy does not, so the empty
                            // state stays hidden during loading.
                            var noTripsVisible = isGuest || (!isBusy && !hasItems);

                            NoTripsImage.IsVisible = noTripsVisible;
                            NoTripsLabel.IsVisible = noTripsVisible;

                            // A list shows only when exactly its own mode flag is set, so if both
                            // mode flags are true or both are false, both lists stay hidden.
                            RequestsList.IsVisible = !isGuest && requestsMode && !tripsMode;
                            TripsList.IsVisible = !isGuest && tripsMode && !requestsMode;
                        }
                    })
                    .DisposeWith(disposables);

                this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand.CanExecute)
                    .Subscribe(canExecute =>
                    {
                        // All three tab buttons get the same flag and the same inactive opacity,
                        // so they switch together.
                        var inactiveOpacity = VisualElementUtilities.INACTIVE_OPACITY;
                        
                        VisualElementUtilities.ToggleVisibility(PendingRequestsButton, canExecute, inactiveOpacity);
                        VisualElementUtilities.ToggleVisibility(AcceptedRequestsButton, canExecute, inactiveOpacity);
                        VisualElementUtilities.ToggleVisibility(UpcomingTripsButton,  canExecute, inactiveOpacity);
                    })
                    .DisposeWith(disposables);

                // Requests
                this.OneWayBind(ViewModel,
                        vm => vm.Requests,
                        v => v.RequestsList.ItemsSource)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.IsRequestsRefreshing,
                        v => v.RequestsList.IsRefreshing)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.RefreshRequestsCommand,
                        v => v.RequestsList.RefreshCommand)
                    .DisposeWith(disposables);

                // A tapped item that is not a BookingDriver becomes null through the as cast and
                // is still passed to the command.
                RequestsList.Events().ItemTapped
                    .Select(x => x.Item as BookingDriver)
                    .InvokeCommand(ViewModel, x => x.RequestSelectedCommand)
                    .DisposeWith(disposables);

                // Selection is cleared right after it happens, so the row does not stay selected
                // in the list.
                RequestsList.Events().ItemSelected
                    .Select(a => Unit.Default)
                    .Subscribe(RefreshRequestsList)
                    .DisposeWith(disposables);

                // Pulling to refresh also clears any leftover selection.
                RequestsList.Events().Refreshing
                    .Select(a => Unit.Default)
                    .Subscribe(RefreshRequestsList)
                    .DisposeWith(disposables);

                // Trips
                this.OneWayBind(ViewModel,
                        vm => vm.Trips,
                        v => v.TripsList.ItemsSource)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.IsTripsRefreshing,
                        v => v.TripsList.IsRefreshing)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.RefreshTripsCommand,
                        v => v.TripsList.RefreshCommand)
                    .DisposeWith(disposables);

                // Same as for requests: an item that is not a BaseTripsObservable reaches
                // TripSelectedCommand as null.
                TripsList.Events().ItemTapped
                    .Select(x => x.Item as BaseTripsObservable)
                    .InvokeCommand(ViewModel, x => x.TripSelectedCommand)
                    .DisposeWith(disposables);

                TripsList.Events().ItemSelected
                    .Select(a => Unit.Default)
                    .Subscribe(RefreshTripsList)
                    .DisposeWith(disposables);
                
                TripsList.Events().Refreshing
                    .Select(a => Unit.Default)
                    .Subscribe(RefreshTripsList)
                    .DisposeWith(disposables);

                //Go to Login or Registration
                this.OneWayBind(ViewModel,
                        vm => vm.GoToLoginCommand,
                        v => v.GoToLoginButton.Command)
                    .DisposeWith(disposables);
                
                this.OneWayBind(ViewModel,
                        vm => vm.GoToRegistrationCommand,
                        v => v.GoToRegistrationButton.Command)
                    .DisposeWith(disposables);
            });
        }
        
        /// <summary>
        /// The Unit parameter is ignored and only lets this method be passed directly to Subscribe.
        /// </summary>
        private void RefreshRequestsList(Unit _)
        {
            RequestsList.SelectedItem = null;
        }
        
        private void RefreshTripsList(Unit _)
        {
            TripsList.SelectedItem = null;
        }
    }
}
