/*
 * Drives the driver's trips page, whose tabs list pending booking requests (tab 0), accepted
 * requests (tab 1) or upcoming trips (tab 2). Refresh commands fetch bookings and trips and merge
 * them into two key-based caches, which DynamicData turns into read-only collections of view
 * wrappers on the main thread. Count streams from the caches feed HasRequests, HasTrips and
 * HasItems. Switching tabs empties the other cache and refreshes the chosen one, and
 * InitializeAsync opens tab 0 only when no tab is set. All commands share one busy gate, their
 * errors go to the injected exception handler, and guests get empty lists without any service
 * call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using DynamicData;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class DriverTripPageViewModel : ReactivePageViewModel, IIsGuestHolder
    {
        /// <summary>
        /// Each refresh asks only for the first page, index 0, with this size; no later page is
        /// fetched here.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Tab indices as the view passes them, as strings, to ChangeSelectedTabCommand; -1 means
        /// no tab has been chosen yet.
        /// </summary>
        private const int NoneSelected = -1;
        private const int PendingRequestsSelected = 0;
        private const int AcceptedRequestsSelected = 1;
        private const int UpcomingTripsSelected = 2;

        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IBookingService _bookingService;
        private readonly ITripService _tripService;
        /// <summary>
        /// Keyed by trip code and booking code, so entries sharing a key collapse into one; the
        /// trip code is also how the raw trip is found again when a trip is selected.
        /// </summary>
        private readonly SourceCache<TripsDriver, string> _tripsCache = new SourceCache<TripsDriver, string>(trip => trip.TripCode);
        private readonly SourceCache<NormalBookingDriver, string> _requestsCache = new SourceCache<NormalBookingDriver, string>(request => request.BookingCode);
        private readonly ReadOnlyObservableCollection<BaseTripsObservable> _trips;
        private readonly ReadOnlyObservableCollection<BookingDriver> _requests;

        public DriverTripPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IBookingService bookingService,
            ITripService tripService) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _bookingService = bookingService;
            _tripService = tripService;
            // Starting at -1 lets InitializeAsync tell a first load from a later one and open tab
            // 0 only on the first.
            SelectedIndex = NoneSelected;

            // IsGuest stays false until InitializeAsync sets UserRole from the stored settings.
            this.WhenAnyValue(vm => vm.UserRole)
                .Select(userRole => userRole == UserRole.Guest)
                .ToPropertyEx(this, vm => vm.IsGuest)
                .DisposeWith(Disposal);

            // Each booking is wrapped in a BookingDriver, and changes move to the main thread
            // before Bind updates the bound collection.
            _requestsCache.Connect().Transform(booking => new BookingDriver(booking)).ObserveOn(RxApp.MainThreadScheduler).Bind(out _requests).Subscribe().DisposeWith(Disposal);
            // Trip wrappers also pass through DisposeMany, so each one is disposed when its trip
            // leaves the cache, is replaced, or the pipeline is torn down with Disposal.
            _tripsCache.Connect().Transform(trip => new BaseTripsObservable(trip)).ObserveOn(RxApp.MainThreadScheduler).Bind(out _trips).DisposeMany().Subscribe().DisposeWith(Disposal);
            // These counts drive the empty-state flags, and HasItems below is true when either
            // cache has items.
            _requestsCache.CountChanged.Select(count => count > 0).ToPropertyEx(this, vm => vm.HasRequests).DisposeWith(Disposal);
            _tripsCache.CountChanged.Select(count => count > 0).ToPropertyEx(this, vm => vm.HasTrips).DisposeWith(Disposal);
            // Tabs 0 and 1 count as requests and tab 2 as trips; with -1 or any other number both
            // flags are false.
            this.WhenAnyValue(vm => vm.SelectedIndex, index => index == PendingRequestsSelected || index == AcceptedRequestsSelected).ToPropertyEx(this, vm => vm.IsRequestsSelected).DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.SelectedIndex, index => index == UpcomingTripsSelected).ToPropertyEx(this, vm => vm.IsTripSelected).DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.IsRequestsSelected).ToPropertyEx(this, vm => vm.IsRequestsMode).DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.IsTripSelected).ToPropertyEx(this, vm => vm.IsTripsMode).DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.HasRequests, vm => vm.HasTrips, (hasRequests, hasTrips) => hasRequests || hasTrips).ToPropertyEx(this, vm => vm.HasItems).DisposeWith(Disposal);
            // Every command below is given Exceptions, so a failing service call or navigation
            // reaches the exception handler.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Each command can run only while no registered command is executing; the registration
            // is at the end of the constructor.
            ChangeSelectedTabCommand = ReactiveHelpers.CreateCommandFromTask<string>(ExecuteChangeSelectedTabCommand, NoCommandsIsExecuting, Exceptions);
            RefreshRequestsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshRequestsCommand, NoCommandsIsExecuting, Exceptions);
            RequestSelectedCommand = ReactiveHelpers.CreateCommandFromTask<BookingDriver>(ExecuteRequestSelectedCommand, NoCommandsIsExecuting, Exceptions);
            RefreshTripsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshTripsCommand, NoCommandsIsExecuting, Exceptions);
            TripSelectedCommand = ReactiveHelpers.CreateCommandFromTask<BaseTripsObservable>(ExecuteTripSelectedCommand, NoCommandsIsExecuting, Exceptions);
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);
            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);

            // EditDiff drops cached items whose key is missing from the new list and adds new
            // keys. Items match only when they are the same instance, so a key that comes back
            // with a new object replaces the old entry. A null result counts as empty and clears
            // the cache.
            RefreshRequestsCommand
                .Subscribe(list => _requestsCache.EditDiff(list ?? Enumerable.Empty<NormalBookingDriver>(), (first, second) => ReferenceEquals(first, second)))
                .DisposeWith(Disposal);
            RefreshTripsCommand
                .Subscribe(list => _tripsCache.EditDiff(list ?? Enumerable.Empty<TripsDriver>(), (first, second) => ReferenceEquals(first, second)))
                .DisposeWith(Disposal);

            // IsBusy follows the same gate that blocks the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            // Registering every IsExecuting stream feeds NoCommandsIsExecuting, so these commands
            // cannot run in parallel.
            RegisterNonParallelCommands(ChangeSelectedTabCommand.IsExecuting, RefreshRequestsCommand.IsExecuting, RefreshTripsCommand.IsExecuting,
                RequestSelectedCommand.IsExecuting, TripSelectedCommand.IsExecuting, GoToLoginCommand.IsExecuting, GoToRegistrationCommand.IsExecuting);
        }

        [Reactive] public UserRole UserRole { get; set; }

        [Reactive] public int SelectedIndex { get; set; }

        [ObservableAsProperty] public bool IsGuest { get; }

        [ObservableAsProperty] public bool HasRequests { get; }

        [ObservableAsProperty] public bool HasTrips { get; }

        [ObservableAsProperty] public bool HasItems { get; }

        [ObservableAsProperty] public bool IsRequestsSelected { get; }

        [ObservableAsProperty] public bool IsTripSelected { get; }

        [ObservableAsProperty] public bool IsRequestsMode { get; }

        [ObservableAsProperty] public bool IsTripsMode { get; }

        public ReadOnlyObservableCollection<BaseTripsObservable> Trips => _trips;

        public ReadOnlyObservableCollection<BookingDriver> Requests => _requests;

        public ReactiveCommand<string, Unit> ChangeSelectedTabCommand { get; }

        public ReactiveCommand<Unit, List<NormalBookingDriver>> RefreshRequestsCommand { get; }

        public ReactiveCommand<BookingDriver, Unit> RequestSelectedCommand { get; }

        public ReactiveCommand<Unit, List<TripsDriver>> RefreshTripsCommand { get; }

        public ReactiveCommand<BaseTripsObservable, Unit> TripSelectedCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            var settings = await _userSettingsManager.GetSettings();
            // The role, and with it IsGuest, is read again from settings on every initialization.
            UserRole = settings.UserRole;
            if (SelectedIndex == NoneSelected)
            {
                // The tab command takes a string, as a view parameter would supply, so the
                // constant is passed as text.
                await ChangeSelectedTabCommand.Execute(PendingRequestsSelected.ToString());
            }
        }

        private async Task ExecuteChangeSelectedTabCommand(string selectedTabIndex)
        {
            // A non-numeric tab value is ignored, leaving the current tab and lists unchanged.
            if (!int.TryParse(selectedTabIndex, out var tabIndex))
            {
                return;
            }

            // -1 becomes the pending tab and other numbers are kept. For example, "1" selects tab
            // 1 and refreshes accepted requests, while "2", or even "7", fails the requests check
            // and refreshes trips.
            SelectedIndex = tabIndex == NoneSelected ? PendingRequestsSelected : tabIndex;
            if (IsRequestsSelected)
            {
                // Only the selected tab's cache keeps items, so HasItems reflects the visible
                // list; clearing the trips also disposes their wrappers.
                _tripsCache.Clear();
                await RefreshRequestsCommand.Execute();
            }
            else
            {
                _requestsCache.Clear();
                await RefreshTripsCommand.Execute();
            }
        }

        private async Task<List<NormalBookingDriver>> ExecuteRefreshRequestsCommand()
        {
            if (IsGuest)
            {
                return new List<NormalBookingDriver>();
            }

            // Tab 1 asks for accepted bookings and any other tab reaching here asks for pending
            // ones, with the latest start date first.
            var status = SelectedIndex == AcceptedRequestsSelected ? BookingStatus.Accepted : BookingStatus.Pending;
            var criteria = BookingCriteria.CreateBookingCriteria(0, PageSize, new Sorting((int)BookingSortBy.StartDate, Direction.Desc), new List<int> { (int)status });
            var page = await _bookingService.GetDriverBookings(criteria);
            // A null page gives null, which the EditDiff subscription treats as an empty list.
            return page?.Data;
        }

        private async Task<List<TripsDriver>> ExecuteRefreshTripsCommand()
        {
            if (IsGuest)
            {
                return new List<TripsDriver>();
            }

            // Upcoming trips are normal trips that are not started or ongoing, with the earliest
            // start first.
            var criteria = TripsCriteria.CreateTripCriteria(0, PageSize, new TripsSorting(TripSortBy.TripStartDate, Direction.Asc),
                new List<int> { (int)TripStatus.NotStarted, (int)TripStatus.Ongoing }, tripType: TripType.Normal);
            var page = await _tripService.GetMyDriverTrips(criteria);
            return page?.Data;
        }

        private async Task ExecuteRequestSelectedCommand(BookingDriver selectedRequest)
        {
            // A null selection, such as a cleared list selection, does nothing.
            if (selectedRequest != null)
            {
                await NavigationService.NavigateAsync("Booking_BookingDetails", new NavigationParameters { { nameof(BookingDriver), selectedRequest } });
            }
        }

        private async Task ExecuteTripSelectedCommand(BaseTripsObservable selectedTrip)
        {
            if (selectedTrip != null)
            {
                // An ongoing trip opens the ongoing-trip page with the raw TripsDriver, looked up
                // in the cache by its code; any other status opens the details page with the
                // wrapper itself.
                await (selectedTrip.TripStatus == (int)TripStatus.Ongoing
                    ? NavigationService.NavigateAsync(C.ONGOING_TRIP_PAGE, new NavigationParameters { { "Trip", _tripsCache.Lookup(selectedTrip.TripCode).Value } })
                    : NavigationService.NavigateAsync("Trip_TripDetails", new NavigationParameters { { "TripDetails", selectedTrip } }));
            }
        }

        /// <summary>
        /// The login page is asked to show a back button.
        /// </summary>
        private Task ExecuteGoToLoginCommand() => NavigationService.NavigateAsync("Identity_Login", new NavigationParameters { { "HasBackButton", true } });

        private Task ExecuteGoToRegistrationCommand() => NavigationService.NavigateAsync("Identity_ContinueSignUpPage");
    }
}
