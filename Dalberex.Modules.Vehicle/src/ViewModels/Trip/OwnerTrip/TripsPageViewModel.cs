/*
 * Drives the owner's trips page, which shows booking requests and trips in tabs and sub-tabs.
 * Changes to the tab index, SelectedIndex, SelectedSubIndex or IsTripSelected run
 * SelectedIndexTripCommand, which is built from SelectedIndexTripCommandHandler. Two
 * event-aggregator events, for updated pending requests and confirmed bookings, either reload the
 * list at once when it is on screen or mark it stale through a NeedUpdating flag. The
 * subscriptions are renewed on construction, navigation and resume, and dropped on sleep and
 * destroy. The pending overlay and the two tab indicators come from a stored dismissal flag and
 * from one-item booking and trip queries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Events;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Dalberex.Common.Events;
using Prism.Services;
using System.Windows.Input;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Dalberex.Modules.Identity.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Prism.AppModel;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Trips;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class TripsPageViewModel : PageViewModel, IApplicationLifecycleAware
    {
        /// <summary>
        /// -1 means no selection; SelectAnotherTab treats a requested -1 as tab 0.
        /// </summary>
        private const int UnselectedIndex = -1;
        public const int PageSize = 10;
        public readonly IStorageManager StorageManager;

        /// <summary>
        /// These per-status lists start empty and are public; nothing in this class adds to them.
        /// </summary>
        public List<BookingOwner> MixedBookings { get; set; } = new List<BookingOwner>();
        public List<BookingOwner> PendingBookings { get; set; } = new List<BookingOwner>();
        public List<BookingOwner> AcceptedBookings { get; set; } = new List<BookingOwner>();
        public List<BookingOwner> CanceledBookings { get; set; } = new List<BookingOwner>();

        public List<OwnerTripsObservable> UpComingTrips { get; set; } = new List<OwnerTripsObservable>();
        public List<OwnerTripsObservable> OngoingTrips { get; set; } = new List<OwnerTripsObservable>();
        public List<OwnerTripsObservable> CompletedTrips { get; set; } = new List<OwnerTripsObservable>();
        private int _selectedIndex = UnselectedIndex;
        private int _selectedSubIndex = UnselectedIndex;
        private readonly IEventAggregator _eventAggregator;
        public readonly ISessionManager SessionManager;

        public bool IsTripSelected
        {
            get => _isTripSelected;
            // Prism's SetProperty runs the callback only when the value actually changes, so
            // assigning the same value does not rerun the command.
            set => SetProperty(ref _isTripSelected, value, () => SelectedIndexTripCommand.Execute(null));
        }

        private ObservableCollection<BookingOwner> _ownerRequests = new ObservableCollection<BookingOwner>();

        private ObservableCollection<OwnerTripsObservable> _ownerTrips = new ObservableCollection<OwnerTripsObservable>();

        private BookingOwner _selectedRequest;
        private OwnerTripsObservable _selectedTrip;

        public readonly ITripService TripService;
        public readonly IBookingService BookingService;
        private bool _isTripSelected = true;
        private bool _hideLoadMore;

        private SubscriptionToken _pendingRequestForOwnerUpdatedEventSubscription;

        private SubscriptionToken _bookingConfirmedSubscription;

        private bool _isTripsPendingPageOverlayVisible;
        private bool _isPendingTripsIndicatorVisible;
        private bool _isUpcomingTripsIndicatorVisible;

        public int AllSelectedIndex
        {
            get => _allselectedIndex;
            set => SetProperty(ref _allselectedIndex, value);
        }

        private int _allselectedIndex = UnselectedIndex;

        /// <summary>
        /// The event handlers below treat the (SelectedIndex, SelectedSubIndex) pair (0, 0) as the
        /// view tied to IsPendingBookingsNeedUpdating and (1, 0) as the view tied to
        /// IsUpComingTripsNeedUpdating.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value, () => SelectedIndexTripCommand.Execute(null));
        }

        public int SelectedSubIndex
        {
            get => _selectedSubIndex;
            set => SetProperty(ref _selectedSubIndex, value, () => SelectedIndexTripCommand.Execute(null));
        }

        /// <summary>
        /// These load-more flags are plain properties without change notification and are not
        /// assigned in this class.
        /// </summary>
        public bool? IsPendingBookingsLoadMoreVisible { get; set; }

        public bool? IsAcceptedBookingsLoadMoreVisible { get; set; }

        public bool? IsCanceledBookingsLoadMoreVisible { get; set; }

        public ObservableCollection<BookingOwner> OwnerRequests
        {
            get => _ownerRequests;
            set => SetProperty(ref _ownerRequests, value);
        }

        public ObservableCollection<OwnerTripsObservable> OwnerTrips
        {
            get => _ownerTrips;
            set => SetProperty(ref _ownerTrips, value);
        }

        public bool? IsUpComingTripsLoadMoreVisible { get; set; }

        public bool? IsOngoingTripsLoadMoreVisible { get; set; }

        public bool? IsCompletedTripsLoadMoreVisible { get; set; }

        public OwnerTripsObservable SelectedTrip
        {
            get => _selectedTrip;
            // Selection works as a tap: the callback runs the detail command and resets
            // SelectedTrip to null, which re-enters the callback once and runs the command again
            // while SelectedTrip is null; the second reset changes nothing and stops there.
            set => SetProperty(ref _selectedTrip, value, OnSelectedTripPropertyChanged);
        }

        public BookingOwner SelectedRequest
        {
            get => _selectedRequest;
            // Same tap pattern as SelectedTrip: the detail command runs for the request, then once
            // more with SelectedRequest null.
            set => SetProperty(ref _selectedRequest, value, OnSelectedRequestPropertyChanged);
        }

        /// <summary>
        /// Both flags start true and are set true again on resume; the event handlers also set them
        /// when an update arrives for a list that is not on screen.
        /// </summary>
        public bool IsPendingBookingsNeedUpdating { get; set; }

        public bool IsUpComingTripsNeedUpdating { get; set; }

        public bool HideLoadMore
        {
            get => _hideLoadMore;
            set => SetProperty(ref _hideLoadMore, value);
        }

        public bool IsTripsPendingPageOverlayVisible
        {
            get => _isTripsPendingPageOverlayVisible;
            set => SetProperty(ref _isTripsPendingPageOverlayVisible, value);
        }
        
        public bool IsPendingTripsIndicatorVisible
        {
            get => _isPendingTripsIndicatorVisible;
            set => SetProperty(ref _isPendingTripsIndicatorVisible, value);
        }
        public bool IsUpcomingTripsIndicatorVisible
        {
            get => _isUpcomingTripsIndicatorVisible;
            set => SetProperty(ref _isUpcomingTripsIndicatorVisible, value);
        }

        private ICommand _selectedIndexTripCommand;
        public ICommand SelectedIndexTripCommand
        {
            // Created on first read and then reused; the handler receives this view model and the
            // flags false and true.
            get { return _selectedIndexTripCommand ?? (_selectedIndexTripCommand = new SelectedIndexTripCommandHandler(this, false, true).Subscribe()); }
        }

        private ICommand _selectedTripDetailCommand;
        public ICommand SelectedTripDetailCommand
        {
            get { return _selectedTripDetailCommand ?? (_selectedTripDetailCommand = new SelectedTripDetailCommandHandler(this).Subscribe()); }
        }

        private ICommand _loadMoreCommand;
        public ICommand LoadMoreCommand
        {
            // Same handler type as SelectedIndexTripCommand, but with its two flags swapped.
            get { return _loadMoreCommand ?? (_loadMoreCommand = new SelectedIndexTripCommandHandler(this,true, false).Subscribe()); }
        }

        private ICommand _dismissTripsPendingOverlayCommand;
        public ICommand DismissTripsPendingOverlayCommand
        {
            get { return _dismissTripsPendingOverlayCommand ?? (_dismissTripsPendingOverlayCommand = new DelegateCommand(DismissTripsPendingOverlay)); }
        }

        public DelegateCommand OpneTripsArchivedCommand { get; }
        public DelegateCommand<string> ChangeSelectedTabCommand { get; }

        public TripsPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            ISessionManager sessionManager,
            IStorageManager storageManager,
            IBookingService bookingService,
            ITripService tripService)
            : base(navigationService, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            SessionManager = sessionManager;
            StorageManager = storageManager;
            BookingService = bookingService;
            TripService = tripService;

            IsPendingBookingsNeedUpdating = true;
            IsUpComingTripsNeedUpdating = true;

            SubscribeToChanges();

            OpneTripsArchivedCommand = new DelegateCommand(async () => { await OpneTripsArchived(); });
            ChangeSelectedTabCommand = new DelegateCommand<string>(SelectAnotherTab);
        }

        public void SelectAnotherTab(string tabIndex)
        {
            // For example, "abc" returns at once; "1" while AllSelectedIndex is already 1 returns;
            // "-1" always continues and selects tab 0.
            if (!int.TryParse(tabIndex, out var currentIndex) || (currentIndex == AllSelectedIndex && currentIndex != UnselectedIndex))

            {
                return;
            }

            AllSelectedIndex = currentIndex == UnselectedIndex ? 0 : currentIndex;
            // IsTripSelected is true only for tabs 2 and 3.
            IsTripSelected = AllSelectedIndex is 2 or 3;
            SelectedIndexTripCommand.Execute(null);
        }

        private async Task OpneTripsArchived()
        {
            await NavigationService.NavigateAsync("OwnerTripHistoryScreenString");
        }

        public async Task<bool> IsTripsPendingOverlayShouldAppear()
        {
            // The stored dismissal flag and the session type are read concurrently; a stored true
            // or an anonymous session returns false without querying bookings.
            var isOverlayShowPrevTask = StorageManager.GetItemAsync<bool?>("IsTripsPageTripsPendingOverlayShowPrev");
            var isAnonymousSessionTask = SessionManager.IsAnonymousSession();
            await Task.WhenAll(isOverlayShowPrevTask, isAnonymousSessionTask);

            var isOverlayShowPrev = await isOverlayShowPrevTask;
            if (isOverlayShowPrev == true || await isAnonymousSessionTask)
            {
                return false;
            }

            // A one-item page of booking type 0 is enough, because only whether any exist matters.
            var bookingCriteria = BookingCriteria.CreateBookingCriteria(
                pageNumber: 0,
                pageSize:1,
                bookingTypes: new List<int> { 0 });
                
            var response = await BookingService.GetOwnerBookings(bookingCriteria);
            return response.Data.Count > 0;
        }
        
        private async void DismissTripsPendingOverlay()
        {
            // The overlay is hidden before the flag is written, so the page reacts without waiting
            // for storage; after that, both IsTripsPendingOverlayShouldAppear and
            // OnPendingRequestForOwnerUpdated leave it hidden.
            IsTripsPendingPageOverlayVisible = false;
            await StorageManager.SetItemAsync<bool?>("IsTripsPageTripsPendingOverlayShowPrev", true);
        }

        private void OnSelectedRequestPropertyChanged()
        {
            SelectedTripDetailCommand.Execute(null);
            SelectedRequest = null;
        }

        private void OnSelectedTripPropertyChanged()
        {
            SelectedTripDetailCommand.Execute(null);
            SelectedTrip = null;
        }

        public async Task HandleOverlays()
        {
            // This method can only turn the overlay on; DismissTripsPendingOverlay turns it off.
            var shouldOverlayBeAppear = await IsTripsPendingOverlayShouldAppear();
            if (shouldOverlayBeAppear)
            {
                IsTripsPendingPageOverlayVisible = true;
            }
        }

        public async Task HandleIndicators()
        {
            // For an anonymous session both indicators keep their current values.
            if (await SessionManager.IsAnonymousSession())
            {
                return;
            }

            // Both one-item queries start before either is awaited, so they run concurrently; only
            // whether each returns any data sets its indicator.
            var responsePendingBookingsTask = BookingService.GetOwnerBookings(BookingCriteria.CreateBookingCriteria(
                pageNumber: 0,
                pageSize: 1,
                bookingTypes: new List<int> { 0 }));

            var responseUpcomingTripsTask = TripService.GetMyOwnerTrips(TripsCriteria.CreateTripCriteria(
                pageNumber: 0,
                pageSize: 1,
                statusCodes: new List<int> { 0, 1, 7 }));

            var responsePendingBookings = await responsePendingBookingsTask;

            var responseUpcomingTrips = await responseUpcomingTripsTask;

            IsPendingTripsIndicatorVisible = responsePendingBookings.Data.Count > 0;

            IsUpcomingTripsIndicatorVisible = responseUpcomingTrips.Data.Count > 0;
        }

        private async void OnPendingRequestForOwnerUpdated()
        {
            // A stored null counts as not dismissed, so the overlay shows until
            // DismissTripsPendingOverlay stores true; unlike HandleOverlays, no anonymous-session
            // check is made.
            var isOverlayShowPrev = await StorageManager.GetItemAsync<bool?>("IsTripsPageTripsPendingOverlayShowPrev");
            if (isOverlayShowPrev != true)
            {
                IsTripsPendingPageOverlayVisible = true;
            }

            // When the (0, 0) view is on screen it reloads at once; otherwise it is only marked
            // stale.
            if (SelectedIndex == 0 && SelectedSubIndex == 0)
            {
                SelectedIndexTripCommand.Execute(null);
            }
            else
            {
                IsPendingBookingsNeedUpdating = true;
            }
        }

        private void OnBookingConfirmed()
        {
            // Mirrors the pending handler for confirmed bookings, with (1, 0) as the view that
            // reloads at once.
            if (SelectedIndex == 1 && SelectedSubIndex == 0)
            {
                SelectedIndexTripCommand.Execute(null);
            }
            else
            {
                IsUpComingTripsNeedUpdating = true;
            }
        }

        private void SubscribeToChanges()
        {
            // UnsubscribeFromChanges runs first, so the constructor, each navigation and each
            // resume replace the two subscriptions instead of adding new ones; UIThread delivery
            // keeps the handlers' property changes on the UI thread.
            UnsubscribeFromChanges();
            _pendingRequestForOwnerUpdatedEventSubscription = _eventAggregator.GetEvent<PendingRequestForOwnerUpdatedEvent>().Subscribe(() => OnPendingRequestForOwnerUpdated(), ThreadOption.UIThread);
            _bookingConfirmedSubscription = _eventAggregator.GetEvent<BookingConfirmedEvent>().Subscribe(() => OnBookingConfirmed(), ThreadOption.UIThread);
        }

        private void UnsubscribeFromChanges()
        {
            _eventAggregator.Unsubscribe<PendingRequestForOwnerUpdatedEvent>(ref _pendingRequestForOwnerUpdatedEventSubscription);
            _eventAggregator.Unsubscribe<BookingConfirmedEvent>(ref _bookingConfirmedSubscription);
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Each navigation to the page renews both subscriptions, because sleep and destroy
            // drop them.
            SubscribeToChanges();
            return Task.CompletedTask;
        }

        public override void Destroy()
        {
            base.Destroy();

            UnsubscribeFromChanges();
        }

        public void OnResume()
        {
            SubscribeToChanges();
            // Events raised while asleep were missed because OnSleep unsubscribed, so both lists
            // are marked stale after resubscribing.
            IsPendingBookingsNeedUpdating = true;
            IsUpComingTripsNeedUpdating = true;
        }

        public void OnSleep()
        {
            UnsubscribeFromChanges();
        }
    }
}
