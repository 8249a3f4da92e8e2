/*
 * Holds the state of a vehicle-browsing page view model: the page constants, the injected
 * services, a keyed vehicle cache with three read-only collections, the overlay and banner
 * commands, and the event subscription tokens. Prism supplies the lifecycle and activity hooks
 * through IApplicationLifecycleAware and IActiveAware. ReactiveUI.Fody weaves change notification
 * into the settable properties and generates the get-only observable-backed ones. The commands and
 * collections are the surface that page bindings read.
 */
using Dalberex.Common.Models.Booking;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalberex.Common.Controls;
using Dalberex.Common.Enums;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using DynamicData;
using Prism;
using Prism.AppModel;
using Prism.Events;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel
        : ReactivePageViewModel,
          IApplicationLifecycleAware,
          IActiveAware,
          IDeepLinkTarget,
          IPriceDisplayViewModel,
          IBonusViewModel,
          IToggleFavoriteCommander,
          IIsGuestHolder
    {
        private const int PageSize = 40;

        private const double MinRegionSize = 0.02d;
        private const double CurrentLocationSize = 100;

        /// <summary>
        /// Read-only service references, so each can be assigned only in a constructor and never
        /// swapped afterwards.
        /// </summary>
        private readonly IPopUpService _popUpService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStorageManager _storageManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ILookups _lookups;
        private readonly ICreditCardService _creditCardService;
        private readonly ICartManager _cartManager;
        private readonly IIdentityService _identityService;
        private readonly IPaymentService _paymentService;
        private readonly IBookingService _bookingService;
        private readonly IVehicleService _vehicleService;
        private readonly ITripService _tripService;

        /// <summary>
        /// DynamicData keyed cache of vehicle summaries. Adding a summary whose string key is
        /// already present replaces the stored entry rather than adding a second one, so a vehicle
        /// appears at most once in the cache.
        /// </summary>
        private readonly SourceCache<VehicleSummary, string> _vehiclesCache;
        /// <summary>
        /// Read-only field wrappers exposed through the Vehicles, VehiclesWithLocations and MapPins
        /// properties. Consumers can observe changes to these collections but cannot add or remove
        /// items through them.
        /// </summary>
        private readonly ReadOnlyObservableCollection<VehicleSummary> _vehicles;
        private readonly ReadOnlyObservableCollection<VehicleSummary> _vehiclesWithLocations;
        private readonly ReadOnlyObservableCollection<ExtPin> _mapPins;

        /// <summary>
        /// Backing fields for the lazily created ICommand properties below. They stay null until a
        /// property is first read.
        /// </summary>
        private ICommand _hidePriceBoostBannerCommand;
        private ICommand _dismissTripsPendingOverlayCommand;
        private ICommand _dismissTripsAcceptedOverlayCommand;
        private ICommand _dismissTripsUpcomingOverlayCommand;

        /// <summary>
        /// One completion source per trips overlay. Awaiting the Task of any of them waits until
        /// something sets its result, cancels it or faults it.
        /// </summary>
        private TaskCompletionSource<bool> _tripsPendingOverlayTcs;
        private TaskCompletionSource<bool> _tripsAcceptedOverlayTcs;
        private TaskCompletionSource<bool> _tripsUpcomingOverlayTcs;

        /// <summary>
        /// Prism event aggregator subscription tokens. Each identifies one subscription so that it
        /// can be removed later by passing it to Unsubscribe or by disposing it.
        /// </summary>
        private SubscriptionToken _pendingRequestForDriverAcceptedSubscription;
        private SubscriptionToken _tripForDriverUpcomingSubscription;

        /// <summary>
        /// Tokens are grouped by document kind, identification, driving license and supporting,
        /// with one token for each of rejected, expired and verified.
        /// </summary>
        private SubscriptionToken _identificationDocumentRejectedSubscription;
        private SubscriptionToken _identificationDocumentExpiredSubscription;
        private SubscriptionToken _identificationDocumentVerifiedSubscription;

        private SubscriptionToken _drivingLicenseDocumentRejectedSubscription;
        private SubscriptionToken _drivingLicenseDocumentExpiredSubscription;
        private SubscriptionToken _drivingLicenseDocumentVerifiedSubscription;

        private SubscriptionToken _supportingDocumentRejectedSubscription;
        private SubscriptionToken _supportingDocumentExpiredSubscription;
        private SubscriptionToken _supportingDocumentVerifiedSubscription;

        private SubscriptionToken _favoriteStatusForVehicleChangedSubscriptionToken;

        /// <summary>
        /// Plain bool field with no change notification, so it starts false and the UI is not told
        /// when it changes.
        /// </summary>
        private bool _isRatingAttempted;

        /// <summary>
        /// ReactiveUI.Fody turns each [Reactive] auto-property into one that raises PropertyChanged
        /// when its value changes.
        /// </summary>
        [Reactive]
        public BrowseVehicleListPages BrowseVehicleListPages { get; set; }

        /// <summary>
        /// Nullable, so null is a valid value distinct from every UserRole member.
        /// </summary>
        [Reactive]
        public UserRole? UserRole { get; set; }

        [Reactive]
        public double WeeklyDiscountPercentage { get; set; }

        [Reactive]
        public double MonthlyDiscountPercentage { get; set; }

        [Reactive]
        public double NumOfFlexDays { get; set; }

        [Reactive]
        public bool IsOpenedFromOwner { get; set; }

        [Reactive]
        public bool IsGetApprovedClosed { get; set; }

        [Reactive]
        public bool IsGetExtraClosed { get; set; }

        [Reactive]
        public bool IsPriceBoostClosed { get; set; }

        [Reactive]
        public bool IsThereMoreVehicles { get; set; }

        [Reactive]
        public int CarsFound { get; set; }

        [Reactive]
        public int ExtraFlexCarsFound { get; set; }

        [Reactive]
        public VehicleSearchFilters VehicleSearchFilters { get; set; }

        [Reactive]
        public VehicleSummary SelectedCarouselVehicle { get; set; }

        [Reactive]
        public MapSpan SpecialMapSpan { get; set; }

        [Reactive]
        public ExtPin SelectedMapPin { get; set; }

        [Reactive]
        public bool IsFlexBeforeDaysSelected { get; set; }

        [Reactive]
        public bool IsFlexNoneDaysSelected { get; set; }

        [Reactive]
        public bool IsFlexAfterDaysSelected { get; set; }

        [Reactive]
        public bool IsTripsAcceptedOverlayVisible { get; set; }

        [Reactive]
        public bool IsTripsPendingOverlayVisible { get; set; }

        [Reactive]
        public bool IsTripsUpcomingOverlayVisible { get; set; }

        /// <summary>
        /// ReactiveUI.Fody generates these get-only properties on an ObservableAsPropertyHelper.
        /// Their values can only come from an observable bound to them, and each reads as its
        /// type's default until that observable first emits.
        /// </summary>
        [ObservableAsProperty]
        public bool IsGuest { get; }

        [ObservableAsProperty]
        public bool IsOngoingTrip { get; }

        [ObservableAsProperty]
        public bool HaveBackButton { get; }

        [ObservableAsProperty]
        public string BackTitle { get; }

        [ObservableAsProperty]
        public double VerifyingPercentage { get; }

        [ObservableAsProperty]
        public bool IsGetApprovedVisible { get; }

        [ObservableAsProperty]
        public bool IsGetApprovedCloseButtonVisible { get; }

        [ObservableAsProperty]
        public string PercentageString { get; }

        [ObservableAsProperty]
        public bool IsGetExtraVisible { get; }

        [ObservableAsProperty]
        public bool IsPriceBoostBannerVisible { get; }

        [ObservableAsProperty]
        public PriceConfigurationType PriceChangeType { get; }

        [ObservableAsProperty]
        public bool IsPricingApplied { get; }

        [ObservableAsProperty]
        public bool IsVehicleTransmissionFilterApplied { get; }

        [ObservableAsProperty]
        public bool IsVehicleTypesFilterApplied { get; }

        [ObservableAsProperty]
        public bool IsVehicleYearsFilterApplied { get; }

        [ObservableAsProperty]
        public int NumOfSelectedFilters { get; }

        [ObservableAsProperty]
        public string SearchLocation { get; }

        [ObservableAsProperty]
        public string BookingDates { get; }

        [ObservableAsProperty]
        public bool IsVehiclesRefreshing { get; }

        [ObservableAsProperty]
        public bool IsVehiclesLoadingMore { get; }

        [ObservableAsProperty]
        public bool IsVehiclesLoadMoreVisible { get; }

        [ObservableAsProperty]
        public Cart Cart { get; }

        [ObservableAsProperty]
        public int NumberOfVehiclesInCart { get; }

        /// <summary>
        /// HashSet, so each vehicle code is stored at most once and membership checks do not depend
        /// on how many codes are held.
        /// </summary>
        [ObservableAsProperty]
        public HashSet<string> VehicleCodesAddedToCart { get; }

        /// <summary>
        /// Expression-bodied, so every read returns the same collection instance held in the
        /// read-only field.
        /// </summary>
        public ReadOnlyObservableCollection<VehicleSummary> Vehicles => _vehicles;

        public ReadOnlyObservableCollection<VehicleSummary> VehiclesWithLocations => _vehiclesWithLocations;

        public ReadOnlyObservableCollection<ExtPin> MapPins => _mapPins;

        [ObservableAsProperty]
        public bool HasListCars { get; }

        [ObservableAsProperty]
        public bool HasMapCars { get; }

        /// <summary>
        /// Get-only, so it can be assigned only during construction and cannot be replaced later.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoBackCommand { get; }

        public ReactiveCommand<Unit, Unit> DisplayOverlaysCommand { get; }

        /// <summary>
        /// The ??= operator creates the Command on the first read and returns that cached instance
        /// on every later read, so every binding shares one command.
        /// </summary>
        public ICommand DismissTripsPendingOverlayCommand =>
            _dismissTripsPendingOverlayCommand ??= new Command(ExecuteDismissTripsPendingOverlayCommand);

        public ICommand DismissTripsAcceptedOverlayCommand =>
            _dismissTripsAcceptedOverlayCommand ??= new Command(ExecuteDismissTripsAcceptedOverlayCommand);

        public ICommand DismissTripsUpcomingOverlayCommand =>
            _dismissTripsUpcomingOverlayCommand ??= new Command(ExecuteDismissTripsUpcomingOverlayCommand);

        /// <summary>
        /// Takes no input and yields a Cart. As a ReactiveCommand it reports its running state
        /// through IsExecuting and surfaces errors through ThrownExceptions.
        /// </summary>
        public ReactiveCommand<Unit, Cart> CheckCartCommand { get; }

        /// <summary>
        /// Takes no input and yields a bool. It exposes the same IsExecuting and ThrownExceptions
        /// observables as the cart command above.
        /// </summary>
        public ReactiveCommand<Unit, bool> CheckOngoingTripCommand { get; }
    }
}
