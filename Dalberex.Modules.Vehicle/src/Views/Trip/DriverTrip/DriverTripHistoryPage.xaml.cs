/*
 * Wires a tabbed page that shows a driver's completed trips and cancelled requests to its view
 * model. Five view-model flags decide which list and which empty-state label is visible. The
 * command's ability to run drives both tab buttons. Taps on a list row call the view model's
 * selection command, and pull-to-refresh calls its refresh command. Every subscription is added to
 * ViewBindings so that they are all disposed together.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverTripHistoryPage : ReactiveTabbedContentPage<DriverTripHistoryPageViewModel>
    {
        public DriverTripHistoryPage()
        {
            InitializeComponent();
            this.WireUpReactiveTabbedContentPage();

            // The cast needs this app resource to be a boxed double; any other value throws here,
            // before any binding is set up.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            this.WhenAnyValue(x => x.ViewModel.IsGuest,
                              x => x.ViewModel.HasRequests,
                              x => x.ViewModel.IsRequestsSelected,
                              x => x.ViewModel.HasTrips,
                              x => x.ViewModel.IsTripSelected)
                .Subscribe(changed =>
                {
                    var (guest, requests, requestsSelected, trips, tripSelected) = changed;
                    // A guest never sees either list, but can still see the empty-state labels.
                    // For example, guest false, tripSelected true, requestsSelected false and
                    // trips false show both TripsList and NoCompletedTripsLabel.
                    TripsList.IsVisible = !guest && tripSelected && !requestsSelected;
                    NoCompletedTripsLabel.IsVisible = tripSelected && !trips;
                    RequestsList.IsVisible = !guest && requestsSelected && !tripSelected;
                    NoCancelledRequestsLabel.IsVisible = requestsSelected && !requests;
                })
                .DisposeWith(ViewBindings);

            // StartWith(true) gives the button a state before the command first reports.
            // DistinctUntilChanged then skips repeated values.
            this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand!.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => CompletedTripsButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // This is the same command stream as above, subscribed separately for the second tab
            // button.
            this.WhenAnyObservable(x => x.ViewModel.ChangeSelectedTabCommand!.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => CancelledRequestsButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // A tapped item that is not a BookingDriver reaches the command as null, because of
            // the "as" cast.
            RequestsList.Events()
                        .ItemTapped
                        .Select(x => x.Item as ViewModels.Observables.BookingDriver)
                        .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                        .InvokeCommand(this, x => x.ViewModel.RequestSelectedCommand)
                        .DisposeWith(ViewBindings);

            // Clearing SelectedItem after each selection keeps the selection empty, so taps are
            // handled only through ItemTapped.
            RequestsList.Events()
                        .ItemSelected
                        .Select(_ => Unit.Default)
                        .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                        .Subscribe(_ => RequestsList.SelectedItem = null)
                        .DisposeWith(ViewBindings);

            // Pull-to-refresh runs the requests refresh command without switching to the main
            // scheduler.
            RequestsList.Events()
                        .Refreshing
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.RefreshRequestsCommand)
                        .DisposeWith(ViewBindings);

            // A tapped item that is not a BaseTripsObservable reaches TripSelectedCommand as null.
            TripsList.Events()
                        .ItemTapped
                        .Select(x => x.Item as ViewModels.Observables.BaseTripsObservable)
                        .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                        .InvokeCommand(this, x => x.ViewModel.TripSelectedCommand)
                        .DisposeWith(ViewBindings);

            TripsList.Events()
                        .ItemSelected
                        .Select(_ => Unit.Default)
                        .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                        .Subscribe(_ => TripsList.SelectedItem = null)
                        .DisposeWith(ViewBindings);

            // The trips refresh command follows the same pattern as the requests refresh above.
            TripsList.Events()
                        .Refreshing
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.RefreshTripsCommand)
                        .DisposeWith(ViewBindings);
        }
    }
}
