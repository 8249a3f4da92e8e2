/*
 * Drives the owner's view of one trip. On a new navigation it works out a trip code and a vehicle
 * code from shared state or navigation parameters, loads the trip and the vehicle in parallel,
 * then loads the driver profile, the owner booking and any extension invoices. From these it
 * builds the texts, flags and lists the page binds to. For ongoing trips SetTripProgress works out
 * progress and starts a one-minute countdown timer. Commands open related pages, the dialer or the
 * map, or hand accept, reject, drop-off and pick-up work to handler classes built around this view
 * model. A push notification writes a view mode and the trip into shared state and then runs the
 * same OnNavigation path.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails;
using Prism.Commands;
using Prism.Navigation;
using Prism.Common;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavigationMode = Prism.Navigation.NavigationMode;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    /// <summary>
    /// NavigationService, PageDialogService, ShowLoading and HideLoading are not declared here, so
    /// they come from the PageViewModel base chain. Most properties only pass values through
    /// SetProperty, and the loading methods below fill them.
    /// </summary>
    public sealed class OwnerTripDetailsPageViewModel : PageViewModel
    {
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ITripService _tripService;
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Internal rather than private, so other types in this assembly that hold this view model
        /// can reach the booking service through it.
        /// </summary>
        internal readonly IBookingService BookingService;
        private readonly IPaymentService _paymentService;
        private readonly ITimeService _timeService;
        private readonly IIntercomService _intercomService;
        /// <summary>
        /// Main booking invoice lines as shown, with paid extension lines appended.
        /// CalculateInvoice rebuilds this list each time the invoice view is chosen.
        /// </summary>
        private List<InvoiceDetails> _invoiceLines;
        /// <summary>
        /// Copy of the extension booking's invoice lines, set once per load. It is an empty list
        /// when there is no extension invoice data.
        /// </summary>
        private List<InvoiceDetails> _extensionInvoiceLines;
        
        private TransactionInvoices _invoiceDetails;
        /// <summary>
        /// Starts as a fresh instance, so TripOwners is non-null before navigation. Only navigation
        /// parameters in the default view mode replace it.
        /// </summary>
        private OwnerTripsObservable _selectedTripOwner = new OwnerTripsObservable();

        private ImageSource _driverImage;
        private TransactionInvoices _extendedInvoiceDetails;
        private OwnerTripDetails _ownerTripDetails;
        private BaseTrips _ownerTripDetail;
        private BrowseVehicleDetails _vehicleDetails;
        private BrowseVehicleDetail _vehicleDetail;
        private string _driverFullName;
        private double _totalRental;
        private string _stateMessage;
        private string _bodyMessage;
        private string _headerTitle;
        private string _registrationDate;
        private double _totalCarInsurance;
        private double _totalPayments;
        private double _serviceFees;
        private TripExtensionStatus _tripExtensionStatus;
        private NormalBookingOwner _normalNormalBookingOwner;
        private List<TripInspectionsStartTrip> _tripInteriorInspectionsAtStart = new List<TripInspectionsStartTrip>();
        private List<TripInspectionsStartTrip> _tripExteriorInspectionsAtStart = new List<TripInspectionsStartTrip>();
        /// <summary>
        /// RemoveAfter and RemoveBefore start as the start and end time formats.
        /// CheckInspectionStatus replaces both with the start-time text for terminal trip statuses.
        /// </summary>
        private string _removeAfter = AppResource.startTimeFormat;
        private string _removeBefore = AppResource.endTimeFormat;
        private List<TripInspectionsStartTrip> _tripInteriorInspectionsAtComplete = new List<TripInspectionsStartTrip>();
        private List<TripInspectionsStartTrip> _tripExteriorInspectionsAtComplete = new List<TripInspectionsStartTrip>();
        private BookingOwner _selectedBooking;
        private NormalBookingOwner _extensionBookingDetails;
        private BookingOwner _selectedExtensionBooking;
        private bool _showRental = true;
        private string _dailyRateText;
        private OngoingTripTimeStatus _ongoingTripTimeStatus;
        private double _totalTripDuration;
        private TimeSpan _remainingTripDuration;
        private double _percentage;
        private string _remainingDurationText;
        private string _remainingText;
        private bool _isStartInspection;
        /// <summary>
        /// The four inspection indexes start at -1, which means no photo is selected. The
        /// photo-preview commands index their lists with them directly.
        /// </summary>
        private int _generalInteriorIndex = -1;
        private int _generalExteriorIndex = -1;
        private int _interiorInspectionIndex = -1;
        private int _exteriorInspectionIndex = -1;
        private int _selectedIndex;
        /// <summary>
        /// Null until CalculateInvoice picks a message. True is set for lines awaiting invoice
        /// payment and false for lines pending processing.
        /// </summary>
        private bool? _showMsg;
        private string _fuelLevelAtStart;
        private string _fuelLevelAtEnd;
        private bool _isExtraDay;
        private bool _isFawryUsed;
        private bool _isFirstDay;
        private bool _isLastDay;
        private string _tripExtensionText;
        private string _extraDurationText;
        private string _lastExtraText;
        private bool _cancelledByAdmin;
        private bool _isTripDetailsShown = true;
        private bool _isDeliveryRequired;
        private DeliveryLocation _pickupDeliveryLocation;
        private DeliveryLocation _dropOffDeliveryLocation;
        private DriverProfile _driverProfile;
        private float _rateDriver;
        /// <summary>
        /// Backing field for the cached pick-up instructions command. It stays null until the
        /// property is first read.
        /// </summary>
        private DelegateCommand _openPickUpInstructionsCommand;
        private string _plateNumber;
        private float _vehicleRate;
        /// <summary>
        /// Default title for the delivery section. SetDeliveryProperties overwrites it only when a
        /// delivery is required.
        /// </summary>
        private string _deliverySectionTitle = AppResource.pickupAndDropOffLocationsText;
        private string _pickupHeaderTitle;
        private string _dropOffHeaderTitle;
        /// <summary>
        /// Only created by SetTimer when time remains, so it stays null for trips that are not
        /// ongoing or have no time left. ReduceDuration stops it.
        /// </summary>
        public Timer Timer;
        private float _renterRate;
        private bool _isKmPackageRequired;
        private KmPackage _selectedKmPackage;


        /// <summary>
        /// The driver's first and last name joined by a single space, set after the driver profile
        /// loads.
        /// </summary>
        public string DriverFullName
        {
            get => _driverFullName;
            set => SetProperty(ref _driverFullName, value);
        }

        public ImageSource DriverImage
        {
            get => _driverImage;
            set => SetProperty(ref _driverImage, value);
        }

        /// <summary>
        /// The trip's kilometre package. IsKmPackageRequired is true exactly when this is non-null
        /// after loading.
        /// </summary>
        public KmPackage SelectedKmPackage
        {
            get => _selectedKmPackage;
            set => SetProperty(ref _selectedKmPackage, value);
        }

        public bool IsKmPackageRequired
        {
            get => _isKmPackageRequired;
            set => SetProperty(ref _isKmPackageRequired, value);
        }

        /// <summary>
        /// The member-since text followed by the driver's registration date, localized in
        /// month-year form.
        /// </summary>
        public string RegistrationDate
        {
            get => _registrationDate;
            set => SetProperty(ref _registrationDate, value);
        }

        public float RenterRate
        {
            get => _renterRate;
            set => SetProperty(ref _renterRate, value);
        }

        public bool IsFawryUsed
        {
            get => _isFawryUsed;
            set => SetProperty(ref _isFawryUsed, value);
        }

        public string DeliverySectionTitle
        {
            get => _deliverySectionTitle;
            set => SetProperty(ref _deliverySectionTitle, value);
        }

        public string PickupHeaderTitle
        {
            get => _pickupHeaderTitle;
            set => SetProperty(ref _pickupHeaderTitle, value);
        }

        public string DropOffHeaderTitle
        {
            get => _dropOffHeaderTitle;
            set => SetProperty(ref _dropOffHeaderTitle, value);
        }

        public bool IsDeliveryRequired
        {
            get => _isDeliveryRequired;
            set => SetProperty(ref _isDeliveryRequired, value);
        }


        public float VehicleRate
        {
            get => _vehicleRate;
            set => SetProperty(ref _vehicleRate, value);
        }

        public string PlateNumber
        {
            get => _plateNumber;
            set => SetProperty(ref _plateNumber, value);
        }

        /// <summary>
        /// True shows the trip details and false shows the invoices. ChangeViewModeCommand switches
        /// between them.
        /// </summary>
        public bool IsTripDetailsIsShown
        {
            get => _isTripDetailsShown;
            set => SetProperty(ref _isTripDetailsShown, value);
        }

        /// <summary>
        /// Holds a BrowseVehicleDetailsMode value as an int. TrySetViewMode sets it once per new
        /// navigation, and both OnNavigation and GoBackCommand branch on it.
        /// </summary>
        public int ViewMode { get; set; }
        /// <summary>
        /// The remaining duration in days, copied from the progress calculation in SetTripProgress.
        /// </summary>
        public double RemainingDays { get; set; }
        public double Days { get; set; }

        /// <summary>
        /// Either DeliveryLocation.Empty or the booking's own pick-up object, as chosen by
        /// SetDeliveryProperties. OpenPickupDeliveryLocationCommand reads it when it runs.
        /// </summary>
        public DeliveryLocation PickupLocation
        {
            get => _pickupDeliveryLocation;
            set => SetProperty(ref _pickupDeliveryLocation, value);
        }

        public DeliveryLocation DropOffLocation
        {
            get => _dropOffDeliveryLocation;
            set => SetProperty(ref _dropOffDeliveryLocation, value);
        }

        /// <summary>
        /// True once the device clock reaches the trip's end date. It is set once per load and not
        /// refreshed afterwards.
        /// </summary>
        public bool IsStartInspection
        {
            get => _isStartInspection;
            set => SetProperty(ref _isStartInspection, value);
        }

        public string RemoveAfter
        {
            get => _removeAfter;
            set => SetProperty(ref _removeAfter, value);
        }

        public string RemoveBefore
        {
            get => _removeBefore;
            set => SetProperty(ref _removeBefore, value);
        }

        /// <summary>
        /// Selects a photo in TripInteriorInspectionsAtComplete for
        /// GeneralInteriorTripInspectionsIssuesCommand. GeneralExteriorIndex does the same for the
        /// exterior completion list.
        /// </summary>
        public int GeneralInteriorIndex
        {
            get => _generalInteriorIndex;
            set => SetProperty(ref _generalInteriorIndex, value);
        }

        public int GeneralExteriorIndex
        {
            get => _generalExteriorIndex;
            set => SetProperty(ref _generalExteriorIndex, value);
        }

        public DriverProfile DriverProfile
        {
            get => _driverProfile;
            set => SetProperty(ref _driverProfile, value);
        }

        /// <summary>
        /// Selects a photo in TripInteriorInspectionsAtStart for
        /// TripInteriorInspectionsAtStartCommand. ExteriorInspectionIndex selects in the exterior
        /// start list.
        /// </summary>
        public int InteriorInspectionIndex
        {
            get => _interiorInspectionIndex;
            set => SetProperty(ref _interiorInspectionIndex, value);
        }

        public int ExteriorInspectionIndex
        {
            get => _exteriorInspectionIndex;
            set => SetProperty(ref _exteriorInspectionIndex, value);
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        /// <summary>
        /// Start-of-trip photos whose VehicleView is 0. CheckInspectionStatus fills this list and
        /// the three lists below from the loaded trip.
        /// </summary>
        public List<TripInspectionsStartTrip> TripInteriorInspectionsAtStart
        {
            get => _tripInteriorInspectionsAtStart;
            set => SetProperty(ref _tripInteriorInspectionsAtStart, value);
        }

        public List<TripInspectionsStartTrip> TripExteriorInspectionsAtStart
        {
            get => _tripExteriorInspectionsAtStart;
            set => SetProperty(ref _tripExteriorInspectionsAtStart, value);
        }

        public List<TripInspectionsStartTrip> TripInteriorInspectionsAtComplete
        {
            get => _tripInteriorInspectionsAtComplete;
            set => SetProperty(ref _tripInteriorInspectionsAtComplete, value);
        }

        public List<TripInspectionsStartTrip> TripExteriorInspectionsAtComplete
        {
            get => _tripExteriorInspectionsAtComplete;
            set => SetProperty(ref _tripExteriorInspectionsAtComplete, value);
        }

        /// <summary>
        /// Set once per load from the extension booking's status. CalculateInvoice and
        /// SetTripExtensionText read it, and only Paid changes the shown drop-off date and the
        /// invoice lines.
        /// </summary>
        public TripExtensionStatus TripExtensionStatus
        {
            get => _tripExtensionStatus;
            set => SetProperty(ref _tripExtensionStatus, value);
        }

        /// <summary>
        /// The main booking as loaded for the owner. SelectedBooking wraps it, and SetTripProgress
        /// reads its BookFrom and BookTo.
        /// </summary>
        public NormalBookingOwner NormalBookingOwner
        {
            get => _normalNormalBookingOwner;
            set => SetProperty(ref _normalNormalBookingOwner, value);
        }

        public List<InvoiceDetails> InvoiceLines
        {
            get => _invoiceLines;
            set => SetProperty(ref _invoiceLines, value);
        }

        public List<InvoiceDetails> ExtensionInvoiceLines
        {
            get => _extensionInvoiceLines;
            set => SetProperty(ref _extensionInvoiceLines, value);
        }

        public TransactionInvoices InvoiceDetails
        {
            get => _invoiceDetails;
            set => SetProperty(ref _invoiceDetails, value);
        }

        public TransactionInvoices ExtendedInvoiceDetails
        {
            get => _extendedInvoiceDetails;
            set => SetProperty(ref _extendedInvoiceDetails, value);
        }

        /// <summary>
        /// Built from NormalBookingOwner. OpenDriverProfile puts it into shared state, and its
        /// PickUp and DropOff drive the delivery section.
        /// </summary>
        public BookingOwner SelectedBooking
        {
            get => _selectedBooking;
            set => SetProperty(ref _selectedBooking, value);
        }

        /// <summary>
        /// The trip's extension booking taken from OwnerTripDetails.ExtendedBooking. It is null
        /// when the trip has none, and every extension-related value below tests it.
        /// </summary>
        public NormalBookingOwner ExtensionBookingDetails
        {
            get => _extensionBookingDetails;
            // OngoingTripTimeStatus, TripExtensionStatus and OverallOngoingTripTimeStatus all
            // depend on the extension booking, so the view is told to re-read all three whenever
            // it changes.
            set => SetProperty(ref _extensionBookingDetails, value, () =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OngoingTripTimeStatus)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TripExtensionStatus)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OverallOngoingTripTimeStatus)));
            });
        }

        /// <summary>
        /// A BookingOwner wrapper around the extension booking, or null when there is no extension.
        /// </summary>
        public BookingOwner SelectedExtensionBooking
        {
            get => _selectedExtensionBooking;
            set => SetProperty(ref _selectedExtensionBooking, value);
        }

        /// <summary>
        /// Only ever set to true in this class, by CheckInspectionStatus, so once set it stays true
        /// for the page's lifetime.
        /// </summary>
        public bool CancelledByAdmin
        {
            get => _cancelledByAdmin;
            set => SetProperty(ref _cancelledByAdmin, value);
        }

        /// <summary>
        /// Defaults to true. CalculateInvoice sets it false when received installments await refund
        /// confirmation, and nothing in this class sets it back except the single-line case.
        /// </summary>
        public bool ShowRental
        {
            get => _showRental;
            set => SetProperty(ref _showRental, value);
        }

        public bool? ShowMsg
        {
            get => _showMsg;
            set => SetProperty(ref _showMsg, value);
        }

        public string DailyRateText
        {
            get => _dailyRateText;
            set => SetProperty(ref _dailyRateText, value);
        }

        /// <summary>
        /// The page header chosen from the trip status in CheckInspectionStatus. Statuses without a
        /// case leave it null.
        /// </summary>
        public string HeaderTitle
        {
            get => _headerTitle;
            set => SetProperty(ref _headerTitle, value);
        }

        public string StateMessage
        {
            get => _stateMessage;
            set => SetProperty(ref _stateMessage, value);
        }

        public string BodyMessage
        {
            get => _bodyMessage;
            set => SetProperty(ref _bodyMessage, value);
        }

        /// <summary>
        /// The trip list item passed as the "OwnerTripDetails" navigation parameter in the default
        /// view mode. Its TripCode is tried first when cancelling.
        /// </summary>
        public OwnerTripsObservable TripOwners
        {
            get => _selectedTripOwner;
            set => SetProperty(ref _selectedTripOwner, value);
        }

        /// <summary>
        /// A wrapper built from VehicleDetails right after the vehicle loads, even when the vehicle
        /// response had no data.
        /// </summary>
        public BrowseVehicleDetail VehicleDetail
        {
            get => _vehicleDetail;
            set => SetProperty(ref _vehicleDetail, value);
        }

        public BrowseVehicleDetails VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }

        /// <summary>
        /// Starts as an empty instance from the constructor and is replaced by the loaded trip. It
        /// is empty again when the trip fetch returns no data.
        /// </summary>
        public OwnerTripDetails OwnerTripDetails
        {
            get => _ownerTripDetails;
            set => SetProperty(ref _ownerTripDetails, value);
        }

        /// <summary>
        /// A BaseTrips view of the loaded trip. Its DropOffDate is moved to the extension's end
        /// when the extension is paid.
        /// </summary>
        public BaseTrips OwnerTripDetail
        {
            get => _ownerTripDetail;
            set => SetProperty(ref _ownerTripDetail, value);
        }

        public double TotalRental
        {
            get => _totalRental;
            set => SetProperty(ref _totalRental, value);
        }

        public double TotalCarInsurance
        {
            get => _totalCarInsurance;
            set => SetProperty(ref _totalCarInsurance, value);
        }

        public double TotalPayments
        {
            get => _totalPayments;
            set => SetProperty(ref _totalPayments, value);
        }

        public double ServiceFees
        {
            get => _serviceFees;
            set => SetProperty(ref _serviceFees, value);
        }

        /// <summary>
        /// Computed on every read with no backing field. Its change notification comes from the
        /// ExtensionBookingDetails setter, not from the OngoingTripTimeStatus setter. A status
        /// outside the six handled values throws ArgumentOutOfRangeException.
        /// </summary>
        public OverallOngoingTripTimeStatus OverallOngoingTripTimeStatus
        {
            get
            {
                // A local helper that keeps the extension test next to the single switch arm that
                // needs it.
                bool IsExtended()
                {
                    // The trip counts as extended only when an extension booking exists and its
                    // BookingStatus is Confirmed. A null ExtensionBookingDetails never matches the
                    // pattern.
                    return ExtensionBookingDetails is
                    {
                        BookingStatus: (int)BookingStatus.Confirmed
                    };
                }

                // Folds the detailed ongoing status into the coarser one the view shows. The last
                // day of the main period is shown as the last day only when there is no extension;
                // with an extension it is still During.
                return OngoingTripTimeStatus switch
                {
                    OngoingTripTimeStatus.After => OverallOngoingTripTimeStatus.After,
                    OngoingTripTimeStatus.Before => OverallOngoingTripTimeStatus.Before,
                    OngoingTripTimeStatus.LastDayOfExtension => OverallOngoingTripTimeStatus.LastDay,
                    OngoingTripTimeStatus.DuringMain => OverallOngoingTripTimeStatus.During,
                    OngoingTripTimeStatus.LastDayOfMain => IsExtended()
                        ? OverallOngoingTripTimeStatus.During
                        : OverallOngoingTripTimeStatus.LastDay,
                    OngoingTripTimeStatus.DuringExtension => OverallOngoingTripTimeStatus.During,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }
        }

        /// <summary>
        /// The detailed phase of an ongoing trip, set only by SetTripProgress from the progress
        /// calculation.
        /// </summary>
        public OngoingTripTimeStatus OngoingTripTimeStatus
        {
            get => _ongoingTripTimeStatus;
            set => SetProperty(ref _ongoingTripTimeStatus, value);
        }

        /// <summary>
        /// The whole trip length in days, including a confirmed extension when the progress
        /// calculation counts it.
        /// </summary>
        public double TotalTripDuration
        {
            get => _totalTripDuration;
            set => SetProperty(ref _totalTripDuration, value);
        }

        /// <summary>
        /// Seeded by SetTripProgress and then lowered one minute per timer tick by ReduceDuration.
        /// </summary>
        public TimeSpan RemainingTripDuration
        {
            get => _remainingTripDuration;
            // Every change to the remaining duration, including each timer tick, rebuilds the
            // remaining-time text through SetRemainingText.
            set => SetProperty(ref _remainingTripDuration, value, SetRemainingText);
        }

        /// <summary>
        /// The elapsed share of the trip from 0 to 1, set by SetTripProgress.
        /// </summary>
        public double Percentage
        {
            get => _percentage;
            set => SetProperty(ref _percentage, value);
        }

        /// <summary>
        /// The number part of the countdown: a day count or an hh:mm value. SetRemainingText sets
        /// it together with RemainingText.
        /// </summary>
        public string RemainingDurationText
        {
            get => _remainingDurationText;
            set => SetProperty(ref _remainingDurationText, value);
        }

        public string RemainingText
        {
            get => _remainingText;
            set => SetProperty(ref _remainingText, value);
        }

        /// <summary>
        /// Localized text for the start fuel level. It stays null when the trip has no start level
        /// or an unrecognized one.
        /// </summary>
        public string FuelLevelAtStart
        {
            get => _fuelLevelAtStart;
            set => SetProperty(ref _fuelLevelAtStart, value);
        }

        public string FuelLevelAtEnd
        {
            get => _fuelLevelAtEnd;
            set => SetProperty(ref _fuelLevelAtEnd, value);
        }

        public bool IsExtraDay
        {
            get => _isExtraDay;
            set => SetProperty(ref _isExtraDay, value);
        }

        /// <summary>
        /// Set asynchronously by CheckIfOneDayPassAfterTripCreation, so it can change after the
        /// page has finished loading.
        /// </summary>
        public bool IsFirstDay
        {
            get => _isFirstDay;
            set => SetProperty(ref _isFirstDay, value);
        }

        public bool IsLastDay
        {
            get => _isLastDay;
            set => SetProperty(ref _isLastDay, value);
        }

        /// <summary>
        /// Non-null only while the extension is PendingAcceptance. It then holds the requested
        /// extension length in days, hours, minutes and seconds.
        /// </summary>
        public string TripExtensionText
        {
            get => _tripExtensionText;
            set => SetProperty(ref _tripExtensionText, value);
        }

        /// <summary>
        /// Only set in the After phase, where it holds the rounded-up number of late days.
        /// </summary>
        public string ExtraDurationText
        {
            get => _extraDurationText;
            set => SetProperty(ref _extraDurationText, value);
        }

        /// <summary>
        /// The drop-off instruction prompt or the late-penalty warning, depending on the ongoing
        /// phase. It is null in the other phases.
        /// </summary>
        public string LastExtraText
        {
            get => _lastExtraText;
            set => SetProperty(ref _lastExtraText, value);
        }

        /// <summary>
        /// The driver's rating average passed through MathUtilities.Ceiling with 5f. It is set once
        /// the driver profile loads.
        /// </summary>
        public float RateDriver
        {
            get => _rateDriver;
            set => SetProperty(ref _rateDriver, value);
        }

        /// <summary>
        /// Expression-bodied, so every read builds a new command. It reads VehicleDetails.OwnerId
        /// only when executed, so it depends on the vehicle having loaded.
        /// </summary>
        public DelegateCommand OpenOwnerProfile => new(async () =>
        {
            ShowLoading();
            await NavigationService.NavigateAsync("Vehicle_OwnerProfile",
                new NavigationParameters { { "OwnerId", VehicleDetails.OwnerId } });
            HideLoading();
        });

        /// <summary>
        /// The driver profile goes to the renter info page as a navigation parameter, while the
        /// booking goes through shared state.
        /// </summary>
        public DelegateCommand OpenDriverProfile => new(async () =>
        {
            ShowLoading();
            // The renter info page reads the booking from shared state under the key
            // "BookingOwner".
            Singleton<StateManager>.Instance.SetItem("BookingOwner", SelectedBooking);
            await NavigationService.NavigateAsync("Vehicle_RentersInfo",
                new NavigationParameters { { "DriverProfile", DriverProfile } });
            HideLoading();
        });

        /// <summary>
        /// Builds a tel: URI from the loaded trip's driver phone number and hands it to the system
        /// launcher, which opens the dialer.
        /// </summary>
        public DelegateCommand CallDriver => new(async () =>
        {
            ShowLoading();
            var phone = $"tel:{OwnerTripDetails.DriverPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phone));
            HideLoading();
        });

        /// <summary>
        /// The home-page navigation uses an absolute path with a leading slash, which Prism treats
        /// as a reset of the navigation stack. The three shared-state values are written before
        /// navigating.
        /// </summary>
        public DelegateCommand GoBackCommand => new(async () =>
        {
            ShowLoading();
            // The ViewOwnerTripDetails and ViewOwnerUpComingTrip modes come from outside the normal
            // back stack, so they reset to the owner home page with preset tab indexes. The two modes
            // differ only in the selected sub-tab. Every other mode simply goes back.
            switch (ViewMode)
            {
                case (int)BrowseVehicleDetailsMode.ViewOwnerTripDetails:
                    ShowLoading();
                    Singleton<StateManager>.Instance.SetItem("NavigationTabIndex", 0);
                    Singleton<StateManager>.Instance.SetItem("SelectedIndex", 1);
                    Singleton<StateManager>.Instance.SetItem("SelectedSubIndex", 1);
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                    break;
                case (int)BrowseVehicleDetailsMode.ViewOwnerUpComingTrip:
                    ShowLoading();
                    Singleton<StateManager>.Instance.SetItem("NavigationTabIndex", 0);
                    Singleton<StateManager>.Instance.SetItem("SelectedIndex", 1);
                    Singleton<StateManager>.Instance.SetItem("SelectedSubIndex", 0);
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                    break;
                default:
                    ShowLoading();
                    await NavigationService.GoBackAsync();
                    break;
            }

            HideLoading();
        });

        /// <summary>
        /// CancelTripCommand, ChangeViewModeCommand and HelpCommand are created once in the
        /// constructor, unlike the expression-bodied commands, which are rebuilt on each read.
        /// </summary>
        public DelegateCommand CancelTripCommand { get; }
        public DelegateCommand<string> ChangeViewModeCommand { get; }

        public DelegateCommand HelpCommand { get; }
        /// <summary>
        /// Dials the contact phone number from the loaded configuration, read when the command
        /// runs.
        /// </summary>
        public DelegateCommand ContactSupportCommand => new(async () =>
        {
            ShowLoading();
            var phone = $"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phone));
            HideLoading();
        });

        public DelegateCommand OpenPickUpInstructionsCommand
        {
            // Created once and cached, unlike the other handler-backed commands, which build a new
            // instance on every read.
            get { return _openPickUpInstructionsCommand ??= new OpenPickUpInstructionsCommandHandler(this).Subscribe(); }
        }

        /// <summary>
        /// Shows the bound description string in an alert with no title and a single OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new(async description =>
            await PageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok));

        public DelegateCommand CheckInspectionCommand => new(async () =>
        {
            Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", OwnerTripDetails);
            // With at least one inspection attempt made, this opens the start-trip flow; otherwise
            // it opens the inspection viewer. The trip is put into shared state for the target
            // page.
            if (OwnerTripDetails.InspectionTrialsCount >= 1)
            {
                await NavigationService.NavigateAsync("Trip_OwnerStartTrip");
            }
            else
            {
                await NavigationService.NavigateAsync("Trip_OwnerViewInspection");
            }
        });

        /// <summary>
        /// Every read builds a new handler-backed command. The handler is constructed with this
        /// view model.
        /// </summary>
        public DelegateCommand StartInspectionCommand => new DropOffCommandHandler(this).Subscribe();

        /// <summary>
        /// Also rebuilt on every read around a new handler that receives this view model.
        /// </summary>
        public DelegateCommand OpenGoogleMapCommand => new OpenGoogleMapCommandHandler(this).Subscribe();

        /// <summary>
        /// Opens the selected start-of-trip interior photo full size on the image preview page,
        /// with editing turned off.
        /// </summary>
        public DelegateCommand TripInteriorInspectionsAtStartCommand => new(async () =>
        {
            // Relies on InteriorInspectionIndex having been set by a selection. At its initial
            // value of -1, the indexer throws.
            var image = TripInteriorInspectionsAtStart[InteriorInspectionIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image, null, ImageSize.Original),
                EnableEdit = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters { { "ImagePreview", imagePreview } });
        });


        /// <summary>
        /// Same flow as the interior command, using ExteriorInspectionIndex on the exterior start
        /// photos. An index of -1 also throws here.
        /// </summary>
        public DelegateCommand TripExteriorInspectionsAtStartCommand => new(async () =>
        {
            var image = TripExteriorInspectionsAtStart[ExteriorInspectionIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image, null, ImageSize.Original),
                EnableEdit = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters { { "ImagePreview", imagePreview } });
        });

        /// <summary>
        /// Previews a photo from the completion interior list, which CheckInspectionStatus fills
        /// from AccidentInspections, chosen by GeneralInteriorIndex.
        /// </summary>
        public DelegateCommand GeneralInteriorTripInspectionsIssuesCommand => new(async () =>
        {
            var image = TripInteriorInspectionsAtComplete[GeneralInteriorIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image, null, ImageSize.Original),
                EnableEdit = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters { { "ImagePreview", imagePreview } });
        });

        /// <summary>
        /// Previews a photo from the completion exterior list chosen by GeneralExteriorIndex. This
        /// follows the same unselected-index rule as the other preview commands.
        /// </summary>
        public DelegateCommand GeneralExteriorTripInspectionsIssuesCommand => new(async () =>
        {
            var image = TripExteriorInspectionsAtComplete[GeneralExteriorIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image, null, ImageSize.Original),
                EnableEdit = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters { { "ImagePreview", imagePreview } });
        });

        public DelegateCommand OpenPickupDeliveryLocationCommand { get; }
        public DelegateCommand OpenDropOffDeliveryLocationCommand { get; }
        public DelegateCommand OpenViewInspectionScreenCommand { get; }

        /// <summary>
        /// Rebuilt on every read. It opens the payout policy page with no parameters through
        /// NavigationCommandHandler.
        /// </summary>
        public DelegateCommand OpenPayoutPolicyCommand =>
            new NavigationCommandHandler(NavigationService).OpenPage("Trip_PayOutPolicy", null);

        public DelegateCommand OpenRentalAgreementCommand { get; }

        /// <summary>
        /// Opens a fixed document address in the system launcher. Nothing else on the page changes.
        /// </summary>
        public DelegateCommand OpenDepositOfTrustCommand => new(async () =>
        {
            await Launcher.OpenAsync(new Uri("https://files.example/Docs/Deposit_of_Trust.pdf"));
        });

        /// <summary>
        /// Rejecting and accepting the extension are handled by separate handler classes. Each one
        /// gets this view model and is built fresh on every read.
        /// </summary>
        public DelegateCommand RejectExtensionCommand
        {
            get { return new RejectExtensionCommandHandler(this).Subscribe(); }
        }

        public DelegateCommand AcceptExtensionCommand
        {
            get { return new AcceptExtensionCommandHandler(this).Subscribe(); }
        }

        public OwnerTripDetailsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IConfigurationsManager configurationsManager, IPaymentService paymentService, IBookingService bookingService,
            IIntercomService intercomService, ITripService tripService, IVehicleService vehicleService, ITimeService timeService) :
            base(navigationService, pageDialogService)
        {
            _configurationsManager = configurationsManager;
            _tripService = tripService;
            _vehicleService = vehicleService;
            BookingService = bookingService;
            _paymentService = paymentService;
            _timeService = timeService;
            _intercomService = intercomService;
            // Empty objects are set here so bindings and commands see non-null trip and vehicle
            // details before OnNavigation loads real ones.
            OwnerTripDetails = new OwnerTripDetails();
            VehicleDetails = new BrowseVehicleDetails();

            // These lambdas are async void once wrapped as DelegateCommand actions, so Execute
            // returns before the awaited work finishes.
            HelpCommand = new DelegateCommand((async () => { await ExecuteOpenContactUs(); }));
            ChangeViewModeCommand = new DelegateCommand<string>((async param => { await ChangeViewMode(param); }));
            OpenRentalAgreementCommand = new DelegateCommand((async () => { await OpenRentalAgreement(); }));
            // The lambdas capture this, not the current location, so DropOffLocation and
            // PickupLocation are read when the command runs and not at construction.
            OpenDropOffDeliveryLocationCommand =
                new DelegateCommand((async () => { await OpenDeliveryLocation(DropOffLocation); }));
            OpenPickupDeliveryLocationCommand =
                new DelegateCommand((async () => { await OpenDeliveryLocation(PickupLocation); }));
            OpenViewInspectionScreenCommand = new DelegateCommand(async () => { await OpenViewInspectionScreen(); });
            CancelTripCommand = new DelegateCommand(async () => { await CancelTrip(); });
        }

        /// <summary>
        /// Uses the list item's trip code when TripOwners has one and otherwise the loaded trip's
        /// code. The second argument to CancelTrip is passed as null.
        /// </summary>
        private async Task CancelTrip()
        {
            var response = await _tripService.CancelTrip(TripOwners?.TripCode ?? OwnerTripDetails?.TripCode, null);

            // The page closes only when the cancel call reports success code 0. Otherwise the page
            // stays open without a message.
            if (response.SuccessCode == 0)
                await NavigationService.GoBackAsync();
        }

        public async Task OpenViewInspectionScreen()
        {
        }

        private async Task OpenDeliveryLocation(DeliveryLocation? deliveryLocation)
        {
            // Only opens the map when both coordinates are set and non-zero. A null location, or
            // one at 0,0, does nothing.
            if (deliveryLocation is { Longitude: not 0, Latitude: not 0 })
            {
                // A null coordinate also matches the not-0 pattern, so GetValueOrDefault turns it
                // into 0 here. The ! operators only silence nullable warnings.
                var location = new Xamarin.Essentials.Location(deliveryLocation.Latitude!.GetValueOrDefault(),
                    deliveryLocation.Longitude!.GetValueOrDefault());

                // The pin label is the drop-off text whichever location was passed, including the
                // pick-up location.
                var options = new MapLaunchOptions { Name = AppResource.dropOff };

                // Map.OpenAsync throws when the device has no map app. That error is swallowed, so
                // the command does nothing.
                try
                {
                    await Xamarin.Essentials.Map.OpenAsync(location, options);
                }
                catch (Exception)
                {
                    // No map application available to open
                }
            }
        }

        /// <summary>
        /// Opens one of two fixed rental agreement documents, chosen by whether the vehicle uses
        /// standard insurance.
        /// </summary>
        private async Task OpenRentalAgreement()
        {
            if (VehicleDetails.IsStandardInsurance)
            {
                await Launcher.OpenAsync(new Uri("http://mobileapp.example:60/DOC-RA-STANDARD.pdf"));
            }
            else
            {
                await Launcher.OpenAsync(new Uri("http://mobileapp.example:60/DOC-RA-PERS.pdf"));
            }
        }

        private async Task ExecuteOpenContactUs()
        {
            await NavigationService.NavigateAsync("Identity_ContactLinks");
        }

        /// <summary>
        /// A null parameter would throw from Equals. CalculateInvoice also shows and hides loading
        /// itself, so the outer HideLoading runs after its own.
        /// </summary>
        private async Task ChangeViewMode(string detailsOrInvoice)
        {
            ShowLoading();

            // "0" shows the trip details. Any other value switches to invoices and reloads them.
            if (detailsOrInvoice.Equals("0"))
            {
                IsTripDetailsIsShown = true;
            }
            else
            {
                IsTripDetailsIsShown = false;
                await CalculateInvoice();
            }

            HideLoading();
        }

        /// <summary>
        /// With 2 hours 30 minutes remaining, the 60000 ms interval gives 150 ticks before the
        /// countdown reaches zero.
        /// </summary>
        private void SetTimer()
        {
            if (RemainingTripDuration.TotalMilliseconds > 0)
            {
                // Counts the remaining time down once a minute. The timer starts only when time is
                // left; otherwise the remaining duration is pinned at zero.
                Timer = new Timer(60000);
                // Elapsed fires on a thread-pool thread, so RemainingTripDuration and the texts
                // bound to it are updated off the UI thread.
                Timer.Elapsed += (s, e) => { ReduceDuration(); };
                Timer.Start();
            }
            else
            {
                RemainingTripDuration = new TimeSpan(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// With 90 seconds left, the first tick leaves 30 seconds and the second leaves minus 30
        /// seconds. Only the third tick clamps to zero and stops the timer.
        /// </summary>
        private void ReduceDuration()
        {
            // Subtracts one minute per tick. Once the remaining duration reaches zero or less, it
            // is clamped to zero and the timer stops.
            if (RemainingTripDuration.TotalSeconds > 0)
            {
                RemainingTripDuration = RemainingTripDuration.Subtract(new TimeSpan(0, 1, 0));
            }
            else
            {
                RemainingTripDuration = new TimeSpan(0, 0, 0);
                Timer.Stop();
            }
        }

        /// <summary>
        /// In the day branch one day is added before formatting with "dd", so a partial day counts
        /// as a full one. For example, 2 days 5 hours shows "03". The ?? "" keeps the bound texts
        /// non-null.
        /// </summary>
        private void SetRemainingText()
        {
            // With less than a day left, the text switches from a day count to hours and minutes,
            // for example "05:30".
            if (RemainingTripDuration.Days > 0)
            {
                RemainingDurationText = NumbersHandler.ConvertToCurrentCulture(
                    (RemainingTripDuration + TimeSpan.FromDays(1))
                    .ToString(@"dd", CultureInfo.InvariantCulture)) ?? "";
                RemainingText = AppResource.daysLeft ?? "";
            }
            else
            {
                RemainingDurationText = NumbersHandler.ConvertToCurrentCulture(
                    RemainingTripDuration.ToString(@"hh\:mm", CultureInfo.InvariantCulture)) ?? "";
                RemainingText = AppResource.hoursLeft ?? "";
            }
        }

        /// <summary>
        /// async void: the caller does not wait for this, so IsFirstDay is set some time after
        /// SetTripProgress returns.
        /// </summary>
        private async void CheckIfOneDayPassAfterTripCreation(string tripFrom)
        {
            // The current time comes from the time service's world clock and not from
            // DateTime.Now. Any exception here is raised inside an async void method.
            var now = await _timeService.GetTimeFromWorldClock();

            // IsFirstDay is true while less than one day has passed since the trip start, measured
            // against the world-clock time rather than the device clock. This reads
            // OwnerTripDetails.TripFrom directly; the tripFrom argument is not used.
            var tripDate = new DateTimeHandler(OwnerTripDetails.TripFrom).Date.AddDays(1);

            if (tripDate > now)
            {
                IsFirstDay = true;
            }
            else
            {
                IsFirstDay = false;
            }
        }

        /// <summary>
        /// Fetches the main booking's invoices again on every switch to the invoice view, then
        /// decides what the rental block and message show. It also rebuilds InvoiceLines.
        /// </summary>
        private async Task CalculateInvoice()
        {
            ShowLoading();
            var response = await _paymentService.GetBookingInvoices(OwnerTripDetails.BookingCode);
            InvoiceDetails = response.Data;

            if (NormalBookingOwner != null)
            {
                // The payment-method flag only updates when the owner booking has been loaded.
                // Otherwise it keeps its previous value.
                IsFawryUsed = NormalBookingOwner.PaymentMethod == PaymentMethods.FawryPOS;
            }

            // With no invoice data, the ?. chain gives null and null > 0 is false. InvoiceLines,
            // ShowRental and ShowMsg then keep their previous values.
            if (InvoiceDetails?.InvoicesDetails?.Count > 0)
            {
                // Copies the lines into a new list, so appending the extension lines does not
                // change the response's own list.
                var invoiceLines = new List<InvoiceDetails>(response.Data.InvoicesDetails);

                // These Where queries are deferred and run on each Any call. They see the list
                // before the extension lines are added, because AddRange only runs after all
                // checks.
                var pendingPaymentLines = invoiceLines.Where(a =>
                    a.PendingAction == PendingActionType.InvoicePayment);
                var pendingBlockLines =
                    invoiceLines.Where(a => a.Status == TransactionStatus.PendingProcessing);
                var receivedAndNotRefundedInstallments =
                    invoiceLines.Where(a =>
                        a.Status == TransactionStatus.Received &&
                        a.PendingAction == PendingActionType.ConfirmationForRefund);

                // Decides whether the rental block or a pending-payment message is shown. The
                // checks run in priority order: a single line, then pending payment, then pending
                // processing, then received installments awaiting refund confirmation. Each
                // earlier match suppresses the later ones.
                if (invoiceLines.Count == 1)
                {
                    // A single invoice line always shows the rental block, whatever its status,
                    // and leaves ShowMsg unchanged.
                    ShowRental = true;
                }
                else if (pendingPaymentLines.Any())
                {
                    // For example, two lines where one awaits invoice payment and one is pending
                    // processing give ShowMsg true. The pending-processing branch is never
                    // reached.
                    ShowMsg = true;
                }
                else if (invoiceLines.Count > 1 && pendingBlockLines.Any())
                {
                    // ShowMsg becomes false here rather than staying null. No branch resets it to
                    // null, so it only becomes null again through a new view model.
                    ShowMsg = false;
                }
                else
                {
                    // check if any installment is Received and notRefund
                    if (invoiceLines.Count > 1 && receivedAndNotRefundedInstallments.Any())
                    {
                        // This branch only ever clears ShowRental. A later call that reaches none
                        // of the branches keeps the false from an earlier call.
                        ShowRental = false;
                    }
                }

                // When the extension is paid, its invoice lines are appended after the main
                // booking's lines. This relies on ExtendedInvoiceDetails having been loaded.
                if (TripExtensionStatus == TripExtensionStatus.Paid)
                {
                    invoiceLines.AddRange(ExtendedInvoiceDetails.InvoicesDetails);
                }

                // A new list instance is assigned on each call, never the service's own list.
                InvoiceLines = invoiceLines;
            }

            HideLoading();
        }

        /// <summary>
        /// Derives the inspection photo lists, the fuel level texts, the header and status messages
        /// and CancelledByAdmin from the loaded trip. It runs once per load, right after the trip
        /// and the driver have loaded.
        /// </summary>
        private void CheckInspectionStatus()
        {
            // Each inspection list is split by VehicleView: 0 holds interior photos and 1 holds
            // exterior photos. A null source leaves the previous lists in place.
            if (OwnerTripDetails.TripInspectionsAtStart != null)
            {
                TripInteriorInspectionsAtStart = OwnerTripDetails.TripInspectionsAtStart
                    .Where(a => a.VehicleView == 0).ToList();

                TripExteriorInspectionsAtStart = OwnerTripDetails.TripInspectionsAtStart
                    .Where(a => a.VehicleView == 1).ToList();
            }

            if (OwnerTripDetails.AccidentInspections != null)
            {
                TripInteriorInspectionsAtComplete = OwnerTripDetails.AccidentInspections
                    .Where(a => a.VehicleView == 0).ToList();

                TripExteriorInspectionsAtComplete = OwnerTripDetails.AccidentInspections
                    .Where(a => a.VehicleView == 1).ToList();
            }

            if (OwnerTripDetails.FuelTankLevelAtStart != null)
            {
                // Fuel levels outside the five known values leave the text unchanged.
                switch ((FuelTankLevel)OwnerTripDetails.FuelTankLevelAtStart)
                {
                    case FuelTankLevel.EmptyTank:
                        FuelLevelAtStart = AppResource.emptyTank;
                        break;
                    case FuelTankLevel.FullTank:
                        FuelLevelAtStart = AppResource.fullTank;
                        break;
                    case FuelTankLevel.HalfTank:
                        FuelLevelAtStart = AppResource.halfTank;
                        break;
                    case FuelTankLevel.QuarterTank:
                        FuelLevelAtStart = AppResource.quarterTank;
                        break;
                    case FuelTankLevel.ThreeQuartersTank:
                        FuelLevelAtStart = AppResource.threeQuartersTank;
                        break;
                }
            }

            if (OwnerTripDetails.FuelTankLevelAtComplete != null)
            {
                // The end fuel level follows the same mapping as the start level. An unlisted
                // value leaves FuelLevelAtEnd unchanged.
                switch ((FuelTankLevel)OwnerTripDetails.FuelTankLevelAtComplete)
                {
                    case FuelTankLevel.EmptyTank:
                        FuelLevelAtEnd = AppResource.emptyTank;
                        break;
                    case FuelTankLevel.FullTank:
                        FuelLevelAtEnd = AppResource.fullTank;
                        break;
                    case FuelTankLevel.HalfTank:
                        FuelLevelAtEnd = AppResource.halfTank;
                        break;
                    case FuelTankLevel.QuarterTank:
                        FuelLevelAtEnd = AppResource.quarterTank;
                        break;
                    case FuelTankLevel.ThreeQuartersTank:
                        FuelLevelAtEnd = AppResource.threeQuartersTank;
                        break;
                }
            }

            // Terminal statuses replace both time labels with the start-time text. Ongoing and
            // not-started trips keep the default start and end formats.
            switch ((TripStatus)OwnerTripDetails.TripStatus)
            {
                // A cancelled trip is the only status whose messages depend on who cancelled it.
                case TripStatus.Cancelled:
                    RemoveAfter = AppResource.startTime;
                    RemoveBefore = AppResource.startTime;
                    HeaderTitle = AppResource.cancelledTrip;
                    // A missing CancelTripBy defaults to 1 before the cast to TripCancelledBy.
                    switch ((TripCancelledBy)OwnerTripDetails.CancelTripBy.GetValueOrDefault(1))
                    {
                        // Cancel-by values other than Driver and Admin leave StateMessage and
                        // BodyMessage unchanged. The driver name here comes from TripOwners, which
                        // in the shared-state view modes is still the instance from the field
                        // initializer.
                        case TripCancelledBy.Driver:
                            StateMessage = string.Format(AppResource.ownerCancelledTrip, TripOwners.DriverName);
                            BodyMessage = AppResource.ownerCancelledTripMessage;
                            break;
                        case TripCancelledBy.Admin:
                            StateMessage = AppResource.theTripHasBeenCancelled;
                            // Only an admin cancellation with a reported accident names the driver
                            // in the body text, using the name from the loaded trip.
                            if (OwnerTripDetails.AccidentReported)
                            {
                                BodyMessage = string.Format(AppResource.cancelledTripForOwner,
                                    OwnerTripDetails.DriverName);
                            }
                            else
                            {
                                BodyMessage = AppResource.cancelledTripNoAccident;
                            }

                            break;
                    }

                    break;
                // A missed trip sets both messages and resets both time labels, just as the
                // cancelled case does.
                case TripStatus.Missed:
                    RemoveAfter = AppResource.startTime;
                    HeaderTitle = AppResource.missedTrip;
                    RemoveBefore = AppResource.startTime;
                    StateMessage = AppResource.missedTheTrip;
                    BodyMessage = AppResource.missedTheTripMessage;
                    break;
                // All three pre-start statuses share the upcoming header and keep the default
                // start and end time formats.
                case TripStatus.NotStarted or TripStatus.DriverInitiatedPickup
                    or TripStatus.OwnerRequestedRetryPickupInspection:
                    HeaderTitle = AppResource.upComingTrip;
                    break;
                case TripStatus.Ongoing:
                    HeaderTitle = AppResource.onGoingTrip;
                    break;
                case TripStatus.Completed:
                    HeaderTitle = AppResource.completedTrip;
                    RemoveAfter = AppResource.startTime;
                    RemoveBefore = AppResource.startTime;
                    break;
                // A rejected pick-up inspection sets the state message but leaves BodyMessage as
                // it was.
                case TripStatus.OwnerRejectedPickupInspection:
                    RemoveAfter = AppResource.startTime;
                    RemoveBefore = AppResource.startTime;
                    HeaderTitle = AppResource.rejectedTrip;
                    StateMessage = AppResource.theTripHasBeenRejected;
                    break;
            }

            // CancelledByAdmin is set whenever neither the end fuel level nor the end odometer was
            // recorded, whatever the trip status.
            if (OwnerTripDetails.FuelTankLevelAtComplete == null && OwnerTripDetails.OdometerAtComplete == null)
            {
                CancelledByAdmin = true;
            }
        }

        /// <summary>
        /// DeliveryLocation has to be a reference type for the DeliveryPrice assignments to
        /// compile. Setting DeliveryPrice therefore writes into the booking's own pick-up and
        /// drop-off objects.
        /// </summary>
        private void SetDeliveryProperties()
        {
            if (SelectedBooking != null)
            {
                // Each location resets to Empty first, and is replaced by the booking's location
                // only when that location has address details.
                PickupLocation = DeliveryLocation.Empty;
                if (SelectedBooking.PickUp?.AddressDetails is not null)
                {
                    PickupLocation = SelectedBooking.PickUp;
                    // A delivery price of 10 marks a location as delivered. The check below uses
                    // this marker to decide whether delivery is required.
                    PickupLocation.DeliveryPrice = 10d;
                    PickupHeaderTitle = AppResource.deliveryRequiredText;
                }

                DropOffLocation = DeliveryLocation.Empty;
                if (SelectedBooking.DropOff?.AddressDetails is not null)
                {
                    DropOffLocation = SelectedBooking.DropOff;
                    DropOffLocation.DeliveryPrice = 10d;
                    DropOffHeaderTitle = AppResource.deliveryRequiredText;
                }

                // For example, a booking with a pick-up address and no drop-off address sets
                // IsDeliveryRequired. DropOffHeaderTitle is left as it was. Nothing here sets
                // IsDeliveryRequired back to false.
                if (PickupLocation.DeliveryPrice == 10d ||
                    DropOffLocation.DeliveryPrice == 10d)
                {
                    IsDeliveryRequired = true;
                    DeliverySectionTitle = AppResource.deliveryRequiredText;
                }
            }
        }

        /// <summary>
        /// Needs NormalBookingOwner to be loaded. OnNavigation calls it only for Ongoing trips,
        /// after the extension booking and the owner booking are set.
        /// </summary>
        private void SetTripProgress()
        {
            // The main period and the extension's end go to CalculationUtilities, which returns
            // the phase, the remaining time, the total time and the late time.
            var mainBookFrom = NormalBookingOwner.BookFrom;
            var mainBookTo = NormalBookingOwner.BookTo;
            // A Confirmed booking status counts as an extended trip. The same test appears in
            // OverallOngoingTripTimeStatus, so the two must stay in step.
            var isExtended = ExtensionBookingDetails?.BookingStatus == (int)BookingStatus.Confirmed;

            var (ongoingTripTimeStatus, remainingDuration, totalDuration, lateDuration) =
                CalculationUtilities.GetOngoingTripProgressState(mainBookFrom, mainBookTo,
                    isExtended, ExtensionBookingDetails?.BookTo);

            // Durations are stored in days, so a 36-hour trip gives 1.5.
            TotalTripDuration = totalDuration.TotalDays;
            // Fraction of the trip already elapsed, from 0 to 1. For example, a 4-day trip with 1
            // day remaining gives (4 - 1) / 4 = 0.75. A zero-length total duration divides by zero
            // and yields NaN or infinity.
            Percentage = (totalDuration.TotalDays - remainingDuration.TotalDays) / totalDuration.TotalDays;
            // Setting this runs SetRemainingText, so the countdown texts are ready before the
            // timer starts.
            RemainingTripDuration = remainingDuration;
            RemainingDays = remainingDuration.TotalDays;
            OngoingTripTimeStatus = ongoingTripTimeStatus;

            switch (ongoingTripTimeStatus)
            {
                // Before, DuringMain and DuringExtension all clear both texts. Only the last-day
                // phases and After show anything.
                case OngoingTripTimeStatus.Before:
                    LastExtraText = null;
                    ExtraDurationText = null;
                    break;
                case OngoingTripTimeStatus.DuringMain:
                    LastExtraText = null;
                    ExtraDurationText = null;
                    break;
                case OngoingTripTimeStatus.LastDayOfMain:

                    // On the last day of the main period, the drop-off instruction prompt is shown
                    // only when the trip has no confirmed extension. With an extension, that
                    // prompt moves to the last day of the extension instead.
                    if (!isExtended)
                    {
                        LastExtraText = AppResource.clickBelowToReadDropOffInstruction ?? "";
                        ExtraDurationText = null;
                    }
                    else
                    {
                        LastExtraText = null;
                        ExtraDurationText = null;
                    }

                    break;
                case OngoingTripTimeStatus.DuringExtension:
                    LastExtraText = null;
                    ExtraDurationText = null;
                    break;
                case OngoingTripTimeStatus.LastDayOfExtension:
                    LastExtraText = AppResource.clickBelowToReadDropOffInstruction ?? "";
                    ExtraDurationText = null;
                    break;
                case OngoingTripTimeStatus.After:
                    LastExtraText = AppResource.latePenalitiesWillApply;
                    // The number of late days is rounded up, so 1.2 days late shows as 2. This
                    // branch reads lateDuration.Value, so it relies on a late duration being
                    // returned whenever the status is After.
                    ExtraDurationText = NumbersHandler.ConvertToCurrentCulture(
                        $"{Math.Ceiling(lateDuration.Value.TotalDays)} {AppResource.daysLate}");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // SetTimer runs after RemainingTripDuration is set, because it starts the timer only
            // when that value is above zero.
            SetTimer();
            // Not awaited, because the method is async void. IsFirstDay is updated later, when the
            // world-clock time arrives.
            CheckIfOneDayPassAfterTripCreation(OwnerTripDetails.TripFrom);
        }

        /// <summary>
        /// The parameters argument is not read. The mode comes only from shared state.
        /// </summary>
        private void TrySetViewMode(IParameters parameters)
        {
            // The view mode is consumed once: it is read from the shared state and then deleted,
            // so a later page does not inherit it. Without a stored value the mode is None.
            var viewMode = Singleton<StateManager>.Instance.GetItem("BrowseVehicleDetailsMode");

            if (viewMode == null)
            {
                ViewMode = (int)BrowseVehicleDetailsMode.None;
            }
            else
            {
                ViewMode = (int)viewMode;
                Singleton<StateManager>.Instance.DeleteItem("BrowseVehicleDetailsMode");
            }
        }

        /// <summary>
        /// For example, an extension from 10:00 on one day to 14:30 two days later gives 2 days, 4
        /// hours, 30 minutes and 0 seconds.
        /// </summary>
        private void SetTripExtensionText()
        {
            switch (TripExtensionStatus)
            {
                case TripExtensionStatus.PendingAcceptance:
                    // PendingAcceptance only comes from a non-null extension booking, so reading
                    // ExtensionBookingDetails here does not meet null.
                    var timeSpan = ExtensionBookingDetails.BookTo - ExtensionBookingDetails.BookFrom;
                    // Only whole units are used: the days plus the hours, minutes and seconds left
                    // over, from the extension's start to its end.
                    int days = timeSpan.Days, hours = timeSpan.Hours, minutes = timeSpan.Minutes, seconds = timeSpan.Seconds;

                    // When no default UI culture has been set, the provider is null and
                    // string.Format falls back to the current culture.
                    TripExtensionText = NumbersHandler.ConvertToCurrentCulture(string.Format(CultureInfo.DefaultThreadCurrentUICulture, AppResource.renterExtensionFor, days, hours, minutes, seconds));
                    break;
                case TripExtensionStatus.Accepted:
                    TripExtensionText = null;
                    break;
                case TripExtensionStatus.Rejected:
                    TripExtensionText = null;
                    break;
                case TripExtensionStatus.RequestExpired:
                    TripExtensionText = null;
                    break;
                case TripExtensionStatus.PaymentExpired:
                    TripExtensionText = null;
                    break;
                case TripExtensionStatus.PaymentFailed:
                    TripExtensionText = null;
                    break;
                // Paid and Cancelled have no case of their own, so they reach this default and
                // clear the text as well.
                case TripExtensionStatus.None:
                default:
                    TripExtensionText = null;
                    break;
            }
        }

        /// <summary>
        /// Only a New navigation loads data. Other modes, such as going back to this page, keep
        /// what was loaded before and only toggle the loading indicator.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            if (mode == NavigationMode.New)
            {
                TrySetViewMode(parameters);

                string tripCode = null, vehicleCode = null;

                // The ViewOwnerTripDetails, ViewOwnerUpComingTrip and FromPushNotification view modes take
                // the trip from the shared state store. Other modes take it from the navigation parameters
                // as an OwnerTripsObservable.
                switch (ViewMode)
                {
                    case (int)BrowseVehicleDetailsMode.ViewOwnerTripDetails:
                    case (int)BrowseVehicleDetailsMode.ViewOwnerUpComingTrip:
                    case (int)BrowseVehicleDetailsMode.FromPushNotification:
                        // The ?? fallback means OwnerTripDetails is never null after this, so the
                        // ?. on the next lines only guards the vehicle summary.
                        OwnerTripDetails =
                            Singleton<StateManager>.Instance.GetItem("OwnerTripDetails") as
                                OwnerTripDetails ??
                            new OwnerTripDetails();
                        tripCode = OwnerTripDetails?.TripCode;
                        vehicleCode = OwnerTripDetails?.VehicleSummary?.Code;
                        break;
                    default:
                        // Takes the trip as an OwnerTripsObservable list item. Without that
                        // parameter both codes stay null unless the explicit codes below are
                        // given.
                        if (parameters.TryGetValue("OwnerTripDetails", out OwnerTripsObservable trip))
                        {
                            TripOwners = trip;
                            tripCode = TripOwners?.TripCode;
                            vehicleCode = TripOwners?.VehicleSummary?.Code;
                        }

                        break;
                }

                // TripCode and VehicleCode passed as navigation parameters override whatever codes
                // came from the view mode. Both must be present for this to apply.
                if (parameters.ContainsKey("TripCode") && parameters.ContainsKey("VehicleCode"))
                {
                    tripCode = parameters.GetValue<string>("TripCode");
                    vehicleCode = parameters.GetValue<string>("VehicleCode");
                }

                // Nothing is loaded unless both codes are known. In that case the page keeps its
                // initial empty details.
                if (tripCode != null && vehicleCode != null)
                {
                    // The trip and vehicle requests are started together and then awaited, so they
                    // run in parallel.
                    var ownerTripDetailsTask = _tripService.OwnerTripDetails(tripCode);
                    var vehiclesDetailsTask = _vehicleService.GetVehiclesDetails(vehicleCode, null, null);

                    // Both requests are already running. Awaiting them in turn only fixes the
                    // order in which their results are read.
                    var ownerTripDetailsResponse = await ownerTripDetailsTask;
                    var vehiclesDetailsResponse = await vehiclesDetailsTask;

                    // A failed trip fetch resets the page to an empty trip and returns early. The
                    // vehicle result is discarded and loading is hidden.
                    OwnerTripDetails = ownerTripDetailsResponse?.Data;
                    if (OwnerTripDetails == null)
                    {
                        OwnerTripDetails = new OwnerTripDetails();
                        HideLoading();
                        return;
                    }

                    OwnerTripDetail = new BaseTrips(OwnerTripDetails);
                    // Whatever the vehicle response holds is taken as is. PlateNumber and
                    // VehicleRate below fall back to "" and 0 when it is null.
                    VehicleDetails = vehiclesDetailsResponse?.Data;
                    VehicleDetail = new BrowseVehicleDetail(VehicleDetails);
                    ExtensionBookingDetails = OwnerTripDetails.ExtendedBooking;
                    SelectedExtensionBooking = ExtensionBookingDetails != null
                        ? new BookingOwner(ExtensionBookingDetails)
                        : null;

                    // The second batch of requests needs the trip (DriverId, BookingCode) and the
                    // extension booking from the first batch, so it can only start after that
                    // batch finishes.
                    var driverDataTask = _vehicleService.GetDriverData(OwnerTripDetails.DriverId);
                    var ownerBookingDetailsTask = BookingService.GetOwnerBookingDetails(OwnerTripDetails.BookingCode);
                    // Without an extension, a completed task with a null result stands in for the
                    // invoice request. The three awaits below then read the same way, and
                    // ExtendedInvoiceDetails ends up null.
                    var extBookingInvoicesTask = ExtensionBookingDetails != null
                        ? _paymentService.GetBookingInvoices(ExtensionBookingDetails.BookingCode)
                        : Task.FromResult<BaseResponse<TransactionInvoices>>(null);

                    var driverDataResponse = await driverDataTask;
                    var ownerBookingDetailsResponse = await ownerBookingDetailsTask;
                    var invoicesResponse = await extBookingInvoicesTask;

                    DriverProfile = driverDataResponse.Data;
                    NormalBookingOwner = ownerBookingDetailsResponse.Data;
                    SelectedBooking = new BookingOwner(NormalBookingOwner);
                    ExtendedInvoiceDetails = invoicesResponse?.Data;
                    IsKmPackageRequired = OwnerTripDetails?.KmPackage != null;
                    SelectedKmPackage = OwnerTripDetails?.KmPackage;

                    PlateNumber = VehicleDetails?.License?.PlateNumber ?? "";
                    VehicleRate = VehicleDetails?.VehicleRate ?? 0;
                    RateDriver = MathUtilities.Ceiling(DriverProfile.RatingAverage, 5f);

                    // The registration date is shown as a localized month and year.
                    var date = new DateTimeHandler(DriverProfile.RegistrationDate, DateFormat.MonthYear).Localized;
                    DriverFullName = DriverProfile.FirstName + " " + DriverProfile.LastName;
                    // The driver photo's image source, with "profile.png" passed as the fallback
                    // image.
                    DriverImage = ImageManager.GetImageSource(DriverProfile.Image, "profile.png");
                    RegistrationDate = AppResource.memberSince + " " + date;

                    // Both steps read the trip and the booking loaded above, so they must run
                    // after the second batch of requests.
                    CheckInspectionStatus();
                    SetDeliveryProperties();
                    // This compares against the device clock, unlike IsFirstDay, which uses the
                    // world-clock time.
                    IsStartInspection = DateTime.Now >= new DateTimeHandler(OwnerTripDetails.TripTo).Date;
                    // Maps the extension booking's status to what the extension panel shows. A
                    // null extension booking falls to None. Accepted becomes PaymentFailed when
                    // the extension invoices report a failed payment, so ExtendedInvoiceDetails
                    // must already be loaded at this point.
                    TripExtensionStatus = (BookingStatus?)ExtensionBookingDetails?.BookingStatus switch
                    {
                        BookingStatus.Pending => TripExtensionStatus.PendingAcceptance,
                        BookingStatus.Accepted => ExtendedInvoiceDetails.IsPaymentFailed()
                            ? TripExtensionStatus.PaymentFailed
                            : TripExtensionStatus.Accepted,
                        BookingStatus.Rejected => TripExtensionStatus.Rejected,
                        BookingStatus.Confirmed => TripExtensionStatus.Paid,
                        BookingStatus.Cancelled => TripExtensionStatus.Cancelled,
                        BookingStatus.Expired => TripExtensionStatus.RequestExpired,
                        _ => TripExtensionStatus.None
                    };
                    // A copy of the extension invoice lines, so later changes to either list do
                    // not affect the other.
                    ExtensionInvoiceLines = ExtendedInvoiceDetails == null
                        ? new List<InvoiceDetails>()
                        : new List<InvoiceDetails>(ExtendedInvoiceDetails.InvoicesDetails);

                    // Once the extension is paid, the displayed drop-off date moves to the end of
                    // the extension.
                    if (TripExtensionStatus == TripExtensionStatus.Paid)
                    {
                        // Only the OwnerTripDetail wrapper's drop-off date changes.
                        // OwnerTripDetails.TripTo keeps the main booking's end.
                        OwnerTripDetail.DropOffDate = ExtensionBookingDetails.BookTo;
                    }

                    // Progress, the countdown timer and the first-day flag are only computed when
                    // the trip is Ongoing.
                    if (OwnerTripDetails.TripStatus == (int)TripStatus.Ongoing)
                    {
                        SetTripProgress();
                    }

                    // This runs for every trip status, after TripExtensionStatus is set, since the
                    // text depends on it.
                    SetTripExtensionText();
                }
            }

            HideLoading();
        }

        /// <summary>
        /// Handles opening this page from a push notification that carries a TripCode. Without that
        /// parameter it only toggles the loading indicator.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            ShowLoading();


            if (parameters.TryGetValue("TripCode", out string tripCode))
            {
                var ownerTripDetailsResponse = await _tripService.OwnerTripDetails(tripCode);
                // This fetch only checks that the trip still exists. OnNavigation fetches it again
                // using the trip code from the stored trip.
                var ownerTripDetails = ownerTripDetailsResponse.Data;

                // A push for a trip that no longer returns data alerts the user and leaves the
                // page.
                if (ownerTripDetails == null)
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.noRequestFound,
                        Core.FE.XAM.Resources.AppResource.ok);
                    // After the alert the page navigates back, and nothing is written to shared
                    // state.
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // Reuses the normal loading path. The FromPushNotification mode and the fetched
                    // trip are put into shared state, then OnNavigation is run as if this were a new
                    // navigation.
                    Singleton<StateManager>.Instance.SetItem("BrowseVehicleDetailsMode", (int)BrowseVehicleDetailsMode.FromPushNotification);
                    Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", ownerTripDetails);

                    // Empty parameters with New mode make TrySetViewMode read the
                    // FromPushNotification mode just stored. OnNavigation then takes the trip from
                    // shared state and runs its own loading show and hide inside this one.
                    await OnNavigation(new NavigationParameters(), NavigationMode.New);
                }
            }

            HideLoading();
        }
    }
}
