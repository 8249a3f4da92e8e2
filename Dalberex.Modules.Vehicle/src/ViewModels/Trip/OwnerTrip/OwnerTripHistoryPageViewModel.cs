/*
 * Backs the owner's trip history page, which switches between a trips view and a requests view and
 * opens the details of a tapped item. The tab state lives in IsTripSelected, SelectedItem,
 * SelectedIndexForCategory and AllSelectedIndex. Changing three of these runs
 * SelectedIndexTripCommand, which wraps this view model in a new
 * SelectedIndexOwnerTripHistoryCommandHandler so the handler can reach its public services,
 * collections and flags. The refresh commands empty the cached canceled and completed lists before
 * running that command again. Selecting a trip or request opens its detail page and then clears
 * the selection.
 */
using Dalberex.Common.Interfaces;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Resources;
using System.Collections.ObjectModel;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Extensions;
using Segment;
using Dalberex.Common.Helpers;
using Dalberex.Common.Converters;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class OwnerTripHistoryPageViewModel : PageViewModel, IIsGuestHolder
    {
        public const int PageSize = 10;
        public readonly ISessionManager SessionManager;
        internal readonly IUserSettingsManager UserSettingsManager;
        public readonly IBookingService BookingService;
        public readonly ITripService TripService;
        private ObservableCollection<BookingOwner> _ownerRequests = new ObservableCollection<BookingOwner>();
        private bool _hideLoadMore;
        private int? _userRole;
        private ObservableCollection<OwnerTripsObservable> _ownerTrips = new ObservableCollection<OwnerTripsObservable>();
        private bool _isGuest;
        private BookingOwner _selectedRequest;
        private OwnerTripsObservable _selectedTrip;
        private bool _isDriverRequestsListRefreshing;
        /// <summary>
        /// These starting values match what TripCommand sets, so the page opens on the trips view.
        /// AllSelectedIndex starts at -1, which SelectAnotherTab maps to index 0.
        /// </summary>
        private bool _isTripSelected = true;
        private int _selectedIndexForCategory = 1;
        private string _selectedItem = AppResource.trips;
        private int _allselectedIndex = -1;
        private bool _isAcceptedRequests;
        private bool _expanderState;

        public int? UserRole
        {
            get 
            {
                return _userRole;
            }
            set
            {
                SetProperty(ref _userRole, value);
            }
        }

        public int SelectedIndexForCategory
        {
            get
            {
                return _selectedIndexForCategory;
            }
            set
            {
                // SetProperty runs the callback only when the value actually changes, so assigning
                // the index that is already set does not run SelectedIndexTripCommand again.
                SetProperty(ref _selectedIndexForCategory, value, () => SelectedIndexTripCommand.Execute());
            }
        }

        public bool IsTripSelected
        {
            get
            {
                return _isTripSelected;
            }
            set
            {
                SetProperty(ref _isTripSelected, value, () => SelectedIndexTripCommand.Execute());
            }
        }

        public int AllSelectedIndex
        {
            get
            {
                return _allselectedIndex;
            }
            set
            {
                SetProperty(ref _allselectedIndex, value);
            }
        }

        public string SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetProperty(ref _selectedItem, value, () => SelectedIndexTripCommand.Execute());
            }
        }

        /// <summary>
        /// TripCommand and RequestCommand both set this to false, so picking a view always
        /// collapses the expander.
        /// </summary>
        public bool ExpanderState
        {
            get
            {
                return _expanderState;
            }
            set
            {
                SetProperty(ref _expanderState, value);
            }
        }

        public bool IsGuest
        {
            get 
            {
                return _isGuest;
            }
            set
            {
                SetProperty(ref _isGuest, value);
            }
        }

        public bool HideLoadMore
        {
            get
            {
                return _hideLoadMore;
            }
            set
            {
                SetProperty(ref _hideLoadMore, value);
            }
        }

        public ObservableCollection<BookingOwner> OwnerRequests
        {
            get
            {
                return _ownerRequests;
            }
            set
            {
                SetProperty(ref _ownerRequests, value);
            }
        }

        public BookingOwner SelectedRequest
        {
            get
            {
                return _selectedRequest;
            }
            set
            {
                SetProperty(ref _selectedRequest, value, OnSelectedRequestPropertyChanged);
            }
        }

        public ObservableCollection<OwnerTripsObservable> OwnerTrips
        {
            get 
            {
                return _ownerTrips;
            }
            set
            {
                SetProperty(ref _ownerTrips, value);
            }
        }

        public List<BookingOwner> CanceledBookings { get; set; } = new List<BookingOwner>();

        public bool? IsCanceledBookingsLoadMoreVisible { get; set; }

        public List<BaseTripsObservable> Completed { get; set; }

        public List<OwnerTripsObservable> CompletedTrips { get; set; } = new List<OwnerTripsObservable>();

        public bool? IsCompletedTripsLoadMoreVisible { get; set; }

        public OwnerTripsObservable SelectedTrip
        {
            get
            {
                return _selectedTrip;
            }
            set
            {
                SetProperty(ref _selectedTrip, value, OnSelectedTripPropertyChanged);
            }
        }        

        public bool IsAcceptedRequestsNeedUpdating { get; set; }

        public bool IsUpcomingTripsNeedUpdating { get; set; }

        public bool IsDriverRequestsListRefreshing
        {
            get 
            {
                return _isDriverRequestsListRefreshing;
            }
            set
            {
                SetProperty(ref _isDriverRequestsListRefreshing, value);
            }
        }

        public DelegateCommand NavigateToSignUp
        {
            get
            {
                // A new command is built on every read of this property. It reads the user
                // settings first because both the analytics id and the tracked user properties
                // come from them, and only then opens the sign-up popup.
                return new DelegateCommand(async () =>
                {
                    var userSettings = await UserSettingsManager.GetSettings();

                    // The event is sent under a sanitized id taken from the settings, with the
                    // user data properties flattened and the shared Segment context attached.
                    Analytics.Client.Track(UserSessionHelper.GetSanitizedUserSettingsSegmentId(userSettings), "User Registers from Guest Mode", ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings).Flatten(), Common.Settings.Settings.SegmentContext);

                    await NavigationService.NavigateAsync("Vehicle_SignUpAsPopupPage");
                });
            }
        }

        public DelegateCommand<string> ChangeSelectedTabCommand { get; }

        public DelegateCommand SelectedIndexTripCommand
        {
            get
            {
                // Each read creates and subscribes a new handler that receives this view model.
                // Because the property setters call this on every change, each change gets its own
                // handler instance.
                return new SelectedIndexOwnerTripHistoryCommandHandler(this, false, false).Subscribe();
            }
        }

        public DelegateCommand RefreshDriverRequestsCommand { get; }

        public DelegateCommand SelectedRequestDetailCommand { get; }

        public DelegateCommand SelectedTripDetailCommand { get; }

        public DelegateCommand LoadMoreCommand
        {
            get
            {
                // This uses the same handler type as SelectedIndexTripCommand and passes the same
                // view model; only the third constructor argument differs.
                return new SelectedIndexOwnerTripHistoryCommandHandler(this, false, true).Subscribe();
            }
        }

        public DelegateCommand RefreshTripsCommand { get; }

        public DelegateCommand GoBackCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).GoBack();
            }
        }

        public DelegateCommand TripCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Each of the next three assignments can run SelectedIndexTripCommand on its
                    // own. For example, coming from the requests view, all three values change, so
                    // the command runs three times; when the trips view is already active, none of
                    // them change and it does not run.
                    IsTripSelected = true;
                    SelectedItem = AppResource.trips;
                    SelectedIndexForCategory = 1;
                    ExpanderState = false;
                });
            }
        }

        public DelegateCommand RequestCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    IsTripSelected = false;
                    SelectedItem = AppResource.requests;
                    SelectedIndexForCategory = 0;
                    ExpanderState = false;
                });
            }
        }

        public OwnerTripHistoryPageViewModel
            (
            ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager,
            ITripService tripService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IBookingService bookingService
            ) : base(navigationService, pageDialogService)
        {
            SessionManager = sessionManager;
            UserSettingsManager = userSettingsManager;
            BookingService = bookingService;
            TripService = tripService;
            OwnerRequests = new ObservableCollection<BookingOwner>();
            OwnerTrips = new ObservableCollection<OwnerTripsObservable>();
            CanceledBookings = new List<BookingOwner>();
            Completed = new List<BaseTripsObservable>();
            // Both flags start true. Nothing in this class clears them, so any later change comes
            // from code that holds this view model.
            IsAcceptedRequestsNeedUpdating = true;
            IsUpcomingTripsNeedUpdating = true;

            ChangeSelectedTabCommand = new DelegateCommand<string>(async (string param) =>
            {
                await SelectAnotherTab(param);
            });

            SelectedTripDetailCommand = new DelegateCommand(async () =>
            {
                await OpenSelectedTripDetails();
            });

            SelectedRequestDetailCommand = new DelegateCommand(async () =>
            {
                await OpenSelectedRequestDetails();
            });

            RefreshTripsCommand = new DelegateCommand(async () =>
            {
                await RefreshTrips();
            });

            // Both refresh commands call RefreshTrips, so refreshing either list goes through the
            // same path.
            RefreshDriverRequestsCommand = new DelegateCommand(async () =>
            {
                await RefreshTrips();
            });
        }

        private async Task RefreshTrips()
        {
            // The cached canceled and completed lists are emptied first, so the command that runs
            // next starts from empty lists.
            CanceledBookings.Clear();
            Completed.Clear();
            IsDriverRequestsListRefreshing = true;
            SelectedIndexTripCommand.Execute();
            IsDriverRequestsListRefreshing = false;
        }

        private async Task OpenSelectedRequestDetails()
        {
            if (SelectedRequest != null)
            {
                await NavigationService.NavigateAsync("Booking_OwnerBookingDetails", new NavigationParameters { { "BookingOwner", SelectedRequest } });
            }
        }

        private async Task OpenSelectedTripDetails()
        {
            if (SelectedTrip != null)
            {
                await NavigationService.NavigateAsync("Trip_OwnerTripDetails", new NavigationParameters { { "OwnerTripDetails", SelectedTrip } });
            }
        }

        private async Task SelectAnotherTab(string tabIndex)
        {
            // Because && binds tighter than ||, the test reads as "parsed and different from
            // AllSelectedIndex, or index is -1". For example, "1" with AllSelectedIndex 0 passes,
            // and "0" when 0 is already selected is ignored. A non-number leaves index at 0 and
            // fails both parts, and "-1" always passes and becomes 0.
            if (int.TryParse(tabIndex, out int index) && index != AllSelectedIndex || index == -1)
            {
                AllSelectedIndex = index == -1 ? 0 : index;
                // Only index 0 counts as the trips view; any other index, such as 1, sets
                // IsTripSelected to false. That change alone can already run
                // SelectedIndexTripCommand before the explicit call below.
                IsTripSelected = AllSelectedIndex == 0;
                SelectedIndexTripCommand.Execute();
            }
        }

        private void OnSelectedRequestPropertyChanged()
        {
            // The detail command builds its navigation parameters before its first await, so it
            // captures the selected request before the next line clears it.
            SelectedRequestDetailCommand.Execute();
            // Setting null is a change, so this callback runs a second time. That run finds
            // SelectedRequest null and navigates nowhere, and its own null assignment changes
            // nothing, which ends the chain. Clearing the selection means a later tap on the same
            // row counts as a change again.
            SelectedRequest = null;
        }

        private void OnSelectedTripPropertyChanged()
        {
            SelectedTripDetailCommand.Execute();
            // This follows the same order as OnSelectedRequestPropertyChanged: navigate with the
            // selected trip, then clear it so the same trip can be tapped again.
            SelectedTrip = null;
        }

        /// <summary>
        /// No navigation parameters are read and nothing is loaded here.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            return Task.CompletedTask;
        }
    }
}
