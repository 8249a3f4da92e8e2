/*
 * Drives a two-tab history screen for a driver: one tab lists completed trips and the other lists
 * cancelled booking requests, each loaded page by page from a service. Each list is held in a
 * keyed DynamicData cache whose contents are wrapped and bound to a read-only collection for the
 * view. Refresh commands replace a cache's contents and load-more commands append to it. Each
 * service call also clears the other tab's cache, so only the active tab's list holds data.
 * InitializeAsync reads the user role and loads the trips tab the first time the page opens, and
 * later tab switches go through ChangeSelectedTabCommand.
 */
using Dalberex.Modules.Vehicle.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Dalberex.Common.Enums;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class DriverTripHistoryPageViewModel : ReactivePageViewModel, IIsGuestHolder
    {
        /// <summary>
        /// Number of items asked for per page. A full page (Count &gt;= PageSize) is also the
        /// signal that another page may exist.
        /// </summary>
        private const int PageSize = 10;

        /// <summary>
        /// Values of SelectedIndex: -1 means no tab has been chosen yet, 0 is the completed-trips
        /// tab and 1 is the cancelled-requests tab.
        /// </summary>
        private const int NoneSelected = -1;
        private const int CompletedTripsSelected = 0;
        private const int CancelledRequestsSelected = 1;

        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IBookingService _bookingService;
        private readonly ITripService _tripService;

        /// <summary>
        /// Keyed by TripCode and BookingCode, so adding an item whose code is already cached
        /// replaces that entry rather than duplicating it.
        /// </summary>
        private readonly SourceCache<TripsDriver, string> _tripsCache;
        private readonly SourceCache<NormalBookingDriver, string> _requestsCache;
        /// <summary>
        /// View-facing wrappers of the caches above, filled only by the Bind pipelines set up in
        /// the constructor.
        /// </summary>
        private readonly ReadOnlyObservableCollection<BaseTripsObservable> _trips;
        private readonly ReadOnlyObservableCollection<BookingDriver> _requests;
                
        [Reactive] public UserRole UserRole { get; set; }
        [Reactive] public int SelectedIndex { get; set; }
        /// <summary>
        /// Start true and are recomputed after every fetch. They feed the load-more visibility
        /// flags.
        /// </summary>
        [Reactive] public bool IsThereMoreRequests { get; set; }
        [Reactive] public bool IsThereMoreTrips { get; set; }

        [ObservableAsProperty] public bool IsGuest { get; } = default;

        public ReadOnlyObservableCollection<BaseTripsObservable> Trips => _trips;
        public ReadOnlyObservableCollection<BookingDriver> Requests => _requests;

        [ObservableAsProperty] public bool HasRequests { get; } = default;
        [ObservableAsProperty] public bool HasTrips { get; } = default;

        [ObservableAsProperty] public bool IsRequestsSelected { get; } = default;
        [ObservableAsProperty] public bool IsRequestsRefreshing { get; } = default;
        [ObservableAsProperty] public bool IsRequestsLoadingMore { get; } = default;
        [ObservableAsProperty] public bool IsRequestsLoadMoreVisible { get; } = default;


        [ObservableAsProperty] public bool IsTripSelected { get; } = default;
        [ObservableAsProperty] public bool IsTripsRefreshing { get; } = default;
        [ObservableAsProperty] public bool IsTripsLoadingMore { get; } = default;        
        [ObservableAsProperty] public bool IsTripsLoadMoreVisible { get; } = default;

        public ReactiveCommand<string, Unit> ChangeSelectedTabCommand { get; }

        public ReactiveCommand<Unit, List<NormalBookingDriver>> RefreshRequestsCommand { get; }
        public ReactiveCommand<Unit, List<NormalBookingDriver>> LoadMoreRequestsCommand { get; }        
        public ReactiveCommand<BookingDriver, Unit> RequestSelectedCommand { get; }

        public ReactiveCommand<Unit, List<TripsDriver>> RefreshTripsCommand { get; }
        public ReactiveCommand<Unit, List<TripsDriver>> LoadMoreTripsCommand { get; }
        public ReactiveCommand<BaseTripsObservable, Unit> TripSelectedCommand { get; }


        public DriverTripHistoryPageViewModel(
            INavigationService navigationService, 
            ICultureManager cultureManager, 
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,            
            IUserSettingsManager userSettingsManager,
            IBookingService bookingService,
            ITripService tripService) : base(navigationService, cultureManager)
        {
            // The caches are created before the binding pipelines below, because those pipelines
            // connect to them and assign _requests and _trips through Bind(out ...).
            _tripsCache = new SourceCache<TripsDriver, string>(trip => trip.TripCode);
            _requestsCache = new SourceCache<NormalBookingDriver, string>(request => request.BookingCode);

            _userSettingsManager = userSettingsManager;
            _bookingService = bookingService;
            _tripService = tripService;

            SelectedIndex = NoneSelected;
            IsThereMoreRequests = true;
            IsThereMoreTrips = true;

            this.WhenAnyValue(vm => vm.UserRole)
                .Select(userRole => userRole == UserRole.Guest || userRole == UserRole.Guest)
                .ToPropertyEx(this, vm => vm.IsGuest)
                .DisposeWith(Disposal);

            // Each cached booking is wrapped in a BookingDriver, and changes are marshalled to the
            // UI thread before they reach the bound collection. DisposeMany disposes a wrapper
            // when its item is removed or replaced.
            _requestsCache.Connect()
                .Transform(b => new BookingDriver(b))                
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _requests)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            _tripsCache.Connect()
                .Transform(b => new BaseTripsObservable(b))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _trips)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // CountChanged drives HasRequests and HasTrips, so both become false after a cache is
            // cleared.
            _requestsCache.CountChanged.Select(count => count > 0)
                .ToPropertyEx(this, x => x.HasRequests)
                .DisposeWith(Disposal);

            _tripsCache.CountChanged.Select(count => count > 0)
                .ToPropertyEx(this, x => x.HasTrips)
                .DisposeWith(Disposal);

            // Derives the tab flags from SelectedIndex. For example, 1 makes IsRequestsSelected
            // true, 0 makes IsTripSelected true, and -1 leaves both false.
            this.WhenAnyValue(vm => vm.SelectedIndex, selectedIndex => selectedIndex == CancelledRequestsSelected)
                .ToPropertyEx(this, vm => vm.IsRequestsSelected);

            this.WhenAnyValue(vm => vm.SelectedIndex, selectedIndex => selectedIndex == CompletedTripsSelected)
                .ToPropertyEx(this, vm => vm.IsTripSelected);

            this.Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Every command uses NoCommandsIsExecuting as its can-execute condition and routes its
            // errors into Exceptions, which the handler subscribed above receives.
            ChangeSelectedTabCommand = ReactiveHelpers.CreateCommandFromTask<string>(
                (selectedTabIndex) => ExecuteChangeSelectedTabCommand(selectedTabIndex),
                NoCommandsIsExecuting,
                Exceptions);

            RefreshRequestsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshRequestsCommand, NoCommandsIsExecuting, Exceptions);            
            LoadMoreRequestsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteLoadMoreRequestsCommand, NoCommandsIsExecuting, Exceptions);            
            RequestSelectedCommand = ReactiveHelpers.CreateCommandFromTask<BookingDriver>(ExecuteSelectedRequestDetailCommand, NoCommandsIsExecuting, Exceptions);

            RefreshTripsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshTripsCommand, NoCommandsIsExecuting, Exceptions);
            LoadMoreTripsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteLoadMoreTripsCommand, NoCommandsIsExecuting, Exceptions);
            TripSelectedCommand = ReactiveHelpers.CreateCommandFromTask<BaseTripsObservable>(ExecuteSelectedTripDetailCommand, NoCommandsIsExecuting, Exceptions);

            // A refresh result replaces the whole cache through EditDiff. Keys missing from the
            // new list are removed, and entries whose object differs by reference are updated. A
            // null result is treated as empty, which clears the cache.
            RefreshRequestsCommand
                .Subscribe(refreshedList => _requestsCache.EditDiff(refreshedList ?? Enumerable.Empty<NormalBookingDriver>(), (first, second) => ReferenceEquals(first, second)))
                .DisposeWith(Disposal);

            RefreshRequestsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsRequestsRefreshing)
                .DisposeWith(Disposal);
            
            // A load-more result is merged by key into the existing cache, so the list grows and
            // nothing is removed.
            LoadMoreRequestsCommand
                .Subscribe(refreshedList => _requestsCache.AddOrUpdate(refreshedList ?? Enumerable.Empty<NormalBookingDriver>()))
                .DisposeWith(Disposal);

            LoadMoreRequestsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsRequestsLoadingMore)
                .DisposeWith(Disposal);

            // The load-more control shows only when the list is non-empty, the last page was full
            // and no load-more is running. For example, 10 requests, a full last page and no fetch
            // in progress make it visible.
            this
                .WhenAnyValue(vm => vm.HasRequests, vm => vm.IsThereMoreRequests, vm => vm.IsRequestsLoadingMore, (hasRequests, isThereMoreRequests, isRequestsLoadingMore) => hasRequests && isThereMoreRequests && !isRequestsLoadingMore)
                .ToPropertyEx(this, vm => vm.IsRequestsLoadMoreVisible);             


            RefreshTripsCommand
                .Subscribe(refreshedList => _tripsCache.EditDiff(refreshedList ?? Enumerable.Empty<TripsDriver>(), (first, second) => ReferenceEquals(first, second)))
                .DisposeWith(Disposal);

            RefreshTripsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsTripsRefreshing)
                .DisposeWith(Disposal);

            LoadMoreTripsCommand
                .Subscribe(refreshedList => _tripsCache.AddOrUpdate(refreshedList ?? Enumerable.Empty<TripsDriver>()))
                .DisposeWith(Disposal);

            LoadMoreTripsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsTripsLoadingMore)
                .DisposeWith(Disposal);

            this
                .WhenAnyValue(vm => vm.HasTrips, vm => vm.IsThereMoreTrips, vm => vm.IsTripsLoadingMore, (hasTrips, isThereMoreTrips, isTripsLoadingMore) => hasTrips && isThereMoreTrips && !isTripsLoadingMore)
                .ToPropertyEx(this, vm => vm.IsTripsLoadMoreVisible);

            // All seven commands' IsExecuting streams are registered together, and the page's busy
            // state follows NoCommandsIsExecuting.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands
            (
                ChangeSelectedTabCommand.IsExecuting,
                RefreshRequestsCommand.IsExecuting,
                RefreshTripsCommand.IsExecuting,
                LoadMoreRequestsCommand.IsExecuting,
                LoadMoreTripsCommand.IsExecuting,
                RequestSelectedCommand.IsExecuting,
                TripSelectedCommand.IsExecuting
            );
        }

        /// <summary>
        /// The tab index arrives as a string. Text that is not a number is ignored, and so is the
        /// index of the tab already selected.
        /// </summary>
        private async Task ExecuteChangeSelectedTabCommand(string selectedTabIndex)
        {
            if(int.TryParse(selectedTabIndex, out int tabIndex))
            {
                // Passing -1 always goes ahead: it selects the trips tab and refreshes it even if
                // trips were already selected.
                if (SelectedIndex != tabIndex || tabIndex == NoneSelected)
                {
                    SelectedIndex = tabIndex == NoneSelected ? CompletedTripsSelected : tabIndex;
                    // The flags are read after SelectedIndex has been set, so only the newly
                    // chosen tab is refreshed. An index other than 0 or 1 changes SelectedIndex
                    // but refreshes nothing.
                    var isVehicleRequestsSelected = IsRequestsSelected;
                    var isVehicleTripsSelected = IsTripSelected;

                    if (isVehicleRequestsSelected)
                    {
                        await RefreshRequestsCommand.Execute();                        
                    }
                    else if (isVehicleTripsSelected)
                    {
                        await RefreshTripsCommand.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Guests get an empty list, which the Subscribe on RefreshRequestsCommand then uses to
        /// clear the requests cache.
        /// </summary>
        private async Task<List<NormalBookingDriver>> ExecuteRefreshRequestsCommand()
        {
            if(IsGuest) { return new List<NormalBookingDriver>(); }

            // On the requests tab this asks for the first page of cancelled bookings, newest start
            // date first. Otherwise it builds criteria for a single item with no sort or status
            // filter.
            var bookingCriteria = SelectedIndex switch
            {
                CancelledRequestsSelected => BookingCriteria.CreateBookingCriteria(
                    0,
                    PageSize, 
                    new Sorting((int)BookingSortBy.StartDate, Direction.Desc), 
                    new List<int> { (int)BookingStatus.Cancelled }),
                _ => BookingCriteria.CreateBookingCriteria(0, 1)
            };

            // Clears the trips list before the requests are fetched, so the other tab's data is
            // dropped even if the call below fails.
            _tripsCache.Clear();
            var page = await _bookingService.GetDriverBookings(bookingCriteria);
            var refreshed = page.Data;
            // A lifted comparison: a null list gives false. For example, 10 items give true and 7
            // give false.
            IsThereMoreRequests = refreshed?.Count >= PageSize;
            return refreshed;
        }

        private async Task<List<NormalBookingDriver>> ExecuteLoadMoreRequestsCommand()
        {
            // The current cache count is the offset. With 20 requests cached, the next cancelled
            // page starts at 20 with up to 10 items.
            var bookingCriteria = SelectedIndex switch
            {
                CancelledRequestsSelected => BookingCriteria.CreateBookingCriteria(
                    _requestsCache.Count,
                    PageSize, 
                    new Sorting((int)BookingSortBy.StartDate, Direction.Desc), 
                    new List<int> { (int)BookingStatus.Cancelled }),
                _ => BookingCriteria.CreateBookingCriteria(_requestsCache.Count, 1)
            };

            // Clears the trips cache before the fetch, the same as the refresh path.
            _tripsCache.Clear();
            var page = await _bookingService.GetDriverBookings(bookingCriteria);
            var refreshed = page.Data;
            IsThereMoreRequests = refreshed?.Count >= PageSize;
            return refreshed;
        }

        /// <summary>
        /// A null selection does nothing. Otherwise the booking wrapper is passed to the details
        /// page under the key "BookingDriver".
        /// </summary>
        private async Task ExecuteSelectedRequestDetailCommand(BookingDriver selectedRequest)
        {
            if(selectedRequest == null)
            {
                return;
            }

            await NavigationService.NavigateAsync("Booking_BookingDetails", new NavigationParameters
            {
                { nameof(BookingDriver), selectedRequest }
            });
        }

        /// <summary>
        /// Guests get an empty list, which clears the trips cache through the refresh subscription.
        /// </summary>
        private async Task<List<TripsDriver>> ExecuteRefreshTripsCommand()
        {
            if (IsGuest) { return new List<TripsDriver>(); }

            // On the trips tab this asks for the first page of completed normal trips, newest
            // start first. Any other index asks for one normal trip from offset 0.
            var bookingCriteria = SelectedIndex switch
                {
                    CompletedTripsSelected => TripsCriteria.CreateTripCriteria(
                        0,
                        PageSize,
                        new TripsSorting(Enums.TripSortBy.TripStartDate, Enums.Direction.Desc),
                        new List<int> { (int)TripStatus.Completed },
                        tripType: Models.Trips.TripType.Normal),
                    _ => TripsCriteria.CreateTripCriteria(0, 1, tripType: Models.Trips.TripType.Normal)
                };

            // Clears the requests list before trips are fetched, so switching to trips empties the
            // requests tab.
            _requestsCache.Clear();
            var page = await _tripService.GetMyDriverTrips(bookingCriteria);
            var refreshed = page.Data;
            // True only when a full page of 10 came back. Null or short results hide the load-more
            // control.
            IsThereMoreTrips = refreshed?.Count >= PageSize;
            return refreshed;
        }

        private async Task<List<TripsDriver>> ExecuteLoadMoreTripsCommand()
        {
            if (IsGuest) { return new List<TripsDriver>(); }

            // Offset is the number of trips already cached. With 10 cached, the request covers
            // items 10 to 19. The non-trips branch always starts at 0.
            var bookingCriteria = SelectedIndex switch
                {
                    CompletedTripsSelected => TripsCriteria.CreateTripCriteria(
                        _tripsCache.Count,
                        PageSize,
                        new TripsSorting(Enums.TripSortBy.TripStartDate, Enums.Direction.Desc),
                        new List<int> { (int)TripStatus.Completed },
                        tripType: Models.Trips.TripType.Normal),
                    _ => TripsCriteria.CreateTripCriteria(0, 1, tripType: Models.Trips.TripType.Normal)
                };

            // Clears the requests cache before fetching, matching the trips refresh.
            _requestsCache.Clear();
            var page = await _tripService.GetMyDriverTrips(bookingCriteria);
            var refreshed = page.Data;
            IsThereMoreTrips = refreshed?.Count >= PageSize;
            return refreshed;
        }

        /// <summary>
        /// A null selection is ignored. Otherwise the trip wrapper is passed to the details page
        /// under the key "TripDetails".
        /// </summary>
        private async Task ExecuteSelectedTripDetailCommand(BaseTripsObservable selectedTrip)
        {
            if(selectedTrip == null)
            {
                return;
            }

            await NavigationService.NavigateAsync("Trip_TripDetails", new NavigationParameters
            {
                { "TripDetails", selectedTrip }
            });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // UserRole is set before the refresh below, so IsGuest is derived from it by the time
            // the refresh checks it.
            var settings = await _userSettingsManager.GetSettings();
            UserRole = settings.UserRole;

            // Only the first initialization, when no tab has been chosen yet, selects trips and
            // loads them. Later calls keep the current tab and list.
            if (SelectedIndex == NoneSelected)
            {
                SelectedIndex = CompletedTripsSelected;
                await RefreshTripsCommand.Execute();
            }
        }
    }
}
