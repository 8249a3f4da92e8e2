/*
 * Loads one booking request as seen by the vehicle owner and fills the bindable properties of its
 * details page. These cover header and state texts, the renter's profile facts, the pickup and
 * drop-off delivery legs, the vehicle image and plate, and the invoice lines. OnNavigation, or
 * OnNavigationFromPush through it, resolves the booking from a passed BookingOwner or a booking
 * code, refreshes it from the booking service, and then fetches driver data and vehicle details at
 * the same time. Only when the booking, the driver profile and the vehicle details are all present
 * do the derived fields run, with DrawUi last because it reads the driver's name. Accept, decline
 * and cancel are built by handler classes that receive this instance. Invoices load only when the
 * view mode switches away from trip details.
 */
using Dalberex.Modules.Vehicle.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Forms.Utility;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Booking.OwnerBooking;
using static Dalberex.Common.Models.ExtraInfo;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Booking.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking
{
    using BookingOwner = Dalberex.Modules.Vehicle.ViewModels.Observables.BookingOwner;
    public sealed class OwnerBookingDetailsPageViewModel : PageViewModel
    {
        /// <summary>
        /// Both legs start as DeliveryLocation.Empty rather than null. SetDeliveryProperties resets
        /// them to Empty before each leg is checked, so its price comparisons and the map commands
        /// always have an object to read.
        /// </summary>
        private DeliveryLocation _pickupDeliveryLocation = DeliveryLocation.Empty;
        private DeliveryLocation _dropOffDeliveryLocation = DeliveryLocation.Empty;
        /// <summary>
        /// The trip details view is shown first. ChangeViewModeCommand flips this flag between trip
        /// details and invoice.
        /// </summary>
        private bool _isTripDetailsShown = true;

        /// <summary>
        /// This gray icon stays until SetExtraInfoProperties finds a Facebook entry in the driver's
        /// social profiles and swaps in the blue one.
        /// </summary>
        private string _imageFacebook = "facebook_gray.png";
        /// <summary>
        /// SessionManager and BookingService are internal rather than private, so other types in
        /// the assembly can use them through this instance.
        /// </summary>
        internal readonly ISessionManager SessionManager;
        private readonly IUserSettingsManager _userSettingsManager;
        internal readonly IBookingService BookingService;
        private readonly IPaymentService _paymentService;
        private readonly IVehicleService _vehicleService;

        private string _imageLinkedIn = "linkedin_gray.png";

        private BrowseVehicleDetails _vehicleDetails;

        private string _deliverySectionTitle = AppResource.pickupAndDropOffLocationsText;

        private string _faceBookConnectStatus = AppResource.not_connected;

        private string _linkedinConnectStatus = AppResource.not_connected;

        private string _acceptButtonText = AppResource.acceptRequestText;

        /// <summary>
        /// OnNavigation copies this from the booking's KmPackage. IsKMPackageRequired is true
        /// exactly when that package is non-null.
        /// </summary>
        public KmPackage SelectedKMPackage { get => _selectedKMPackage; set => SetProperty(ref _selectedKMPackage, value); }

        public bool IsKMPackageRequired { get => _isKMPackageRequired; set => SetProperty(ref _isKMPackageRequired, value); }

        /// <summary>
        /// This holds the plain resource text until OnNavigation rewrites it with the currency and
        /// the booking's total earnings.
        /// </summary>
        public string AcceptButtonText { get => _acceptButtonText; set => SetProperty(ref _acceptButtonText, value); }
        private BookingOwner _selectedBooking;

        private DriverProfile _driverProfile;

        private string _headerTitle;

        private string _stateMessage;

        private string _deliveryRequiredIn;

        private bool _isDeliveryRequired;

        private string _bodyMessage;

        private ImageSource _driverImage;

        private float _driverRate;
        private string _registrationDate;
        /// <summary>
        /// These are filled from the driver's Facebook and LinkedIn profile URLs. The open-profile
        /// commands do nothing while they are null or empty.
        /// </summary>
        private string facebookUrl;
        private string linkedInUrl;
        private string _plateNumber;

        private float _vehicleRate;
        private string _pickupHeaderTitle;
        private string _dropoffHeaderTitle;
        private float _renterRate;

        public float RenterRate { get => _renterRate; set => SetProperty(ref _renterRate, value); }

        public bool IsFawryUsed
        {
            get => _isFawryUsed;
            set => SetProperty(ref _isFawryUsed, value);
        }

        /// <summary>
        /// InvoiceLines is replaced only when an invoice response has at least one detail line.
        /// Otherwise the previous list stays bound.
        /// </summary>
        private List<InvoiceDetails> _invoiceLines;
        private TransactionInvoices _invoiceDetails;
        private bool _isFaceBookVisit;
        private string _age;
        private bool _isSocialLinkAvailable;
        private bool _islinkedInVisit;
        private bool _isFawryUsed;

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

        public string DropoffHeaderTitle
        {
            get => _dropoffHeaderTitle;
            set => SetProperty(ref _dropoffHeaderTitle, value);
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

        public bool IsTripDetailsIsShown
        {
            get => _isTripDetailsShown;
            set => SetProperty(ref _isTripDetailsShown, value);
        }

        public bool IsDeliveryRequired
        {
            get => _isDeliveryRequired;
            set => SetProperty(ref _isDeliveryRequired, value);
        }

        public string DeliveryRequiredIn
        {
            get => _deliveryRequiredIn;
            set => SetProperty(ref _deliveryRequiredIn, value);
        }

        public List<InvoiceDetails> InvoiceLines
        {
            get => _invoiceLines;
            set => SetProperty(ref _invoiceLines, value);
        }

        public TransactionInvoices InvoiceDetails
        {
            get => _invoiceDetails;
            set => SetProperty(ref _invoiceDetails, value);
        }

        public string ImageFacebook
        {
            get => _imageFacebook;
            set => SetProperty(ref _imageFacebook, value);
        }
        public string ImageLinkedIn
        {
            get => _imageLinkedIn;
            set => SetProperty(ref _imageLinkedIn, value);
        }

        public bool IsFaceBookVisit
        {
            get => _isFaceBookVisit;
            set => SetProperty(ref _isFaceBookVisit, value);
        }
        public bool IsLinkedInVisit { get => _islinkedInVisit; set => SetProperty(ref _islinkedInVisit, value); }
        public bool IsSocialLinkAvailable
        {
            get => _isSocialLinkAvailable;
            set => SetProperty(ref _isSocialLinkAvailable, value);
        }
        public string FaceBookConnectedStatus
        {
            get => _faceBookConnectStatus;
            set => SetProperty(ref _faceBookConnectStatus, value);
        }
        public string LinkedinConnectStatus
        {
            get => _linkedinConnectStatus;
            set => SetProperty(ref _linkedinConnectStatus, value);
        }

        public BookingOwner SelectedBooking { get => _selectedBooking; set => SetProperty(ref _selectedBooking, value); }

        /// <summary>
        /// Age holds whole years as a string produced by CalculateAge. It stays unset when the
        /// driver has no date of birth.
        /// </summary>
        public string Age { get => _age; set => SetProperty(ref _age, value); }

        public BrowseVehicleDetails VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }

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

        public DriverProfile DriverProfile
        {
            get => _driverProfile;
            set => SetProperty(ref _driverProfile, value);
        }

        public string RegistrationDate
        {
            get => _registrationDate;
            set => SetProperty(ref _registrationDate, value);
        }

        public ImageSource DriverImage
        {
            get => _driverImage;
            set => SetProperty(ref _driverImage, value);
        }

        public float DriverRate
        {
            get => _driverRate;
            set => SetProperty(ref _driverRate, value);
        }

        private string _maritalStatus;
        private bool _isMaritalStatusAvailable;
        private bool _isProfessionStatusAvailable;
        private string _professionStatus;
        private string _vechileName;
        private ImageSource _vehicleImage;
        private KmPackage _selectedKMPackage;
        private bool _isKMPackageRequired;
        private UserSettings _user;

        public string MaritalStatus
        {
            get => _maritalStatus;
            set => SetProperty(ref _maritalStatus, value);
        }
        public bool IsMaritalStatusAvailable
        {
            get => _isMaritalStatusAvailable;
            set => SetProperty(ref _isMaritalStatusAvailable, value);
        }

        public bool IsProfessionStatusAvailable
        {
            get => _isProfessionStatusAvailable;
            set => SetProperty(ref _isProfessionStatusAvailable, value);
        }

        public string ProfessionStatus
        {
            get => _professionStatus;
            set => SetProperty(ref _professionStatus, value);
        }
        public string VechileName
        {
            get => _vechileName;
            set => SetProperty(ref _vechileName, value);
        }

        public ImageSource VehicleImage
        {
            get => _vehicleImage;
            set => SetProperty(ref _vehicleImage, value);
        }

        /// <summary>
        /// GoBack is an expression-bodied getter, so each read builds a new
        /// NavigationCommandHandler and a new command. The same holds for the other commands
        /// declared with =&gt;.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand OpenDriverProfile { get; }
        public DelegateCommand OpenOwnerProfile { get; }

        /// <summary>
        /// Declining is delegated to DeclineBookingCommandHandler, which is given this view model
        /// so it can read the selected booking and its services.
        /// </summary>
        public DelegateCommand RejectBookingCommand => new DeclineBookingCommandHandler(this).Subscribe();

        /// <summary>
        /// The command parameter becomes the alert body, with no title and a single OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new DelegateCommand<string>(async description =>
        {
            await PageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok);
        });

        /// <summary>
        /// Confirming goes through ConfirmBookingCommandHandler, built around this instance in the
        /// same way as the decline and cancel commands.
        /// </summary>
        public DelegateCommand ConfirmBookingCommand => new ConfirmBookingCommandHandler(this).Subscribe();

        public DelegateCommand CancelRequestCommand => new CancelRequestCommandHandler(this).Subscribe();
        /// <summary>
        /// Opens the help center page by its registered name, with no navigation parameters.
        /// </summary>
        public DelegateCommand HelpCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_HelpCenter", null);

        /// <summary>
        /// ChangeViewModeCommand and the two profile commands are created once in the constructor,
        /// unlike the expression-bodied commands that are rebuilt on every read.
        /// </summary>
        public DelegateCommand<string> ChangeViewModeCommand { get; }
        /// <summary>
        /// Opens the driver's Facebook URL in the system-preferred browser. Any exception from the
        /// launch is caught and dropped, so a failed launch leaves the page as it was.
        /// </summary>
        public DelegateCommand OpenFacebookProfileCommand => new DelegateCommand(async () =>
        {
            if (!string.IsNullOrEmpty(facebookUrl))
            {
                try
                {
                    await Browser.OpenAsync(facebookUrl, BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception)
                {
                }
            }
        });

        /// <summary>
        /// This works the same as the Facebook command, using the LinkedIn URL taken from the
        /// driver's social profiles.
        /// </summary>
        public DelegateCommand OpenLinkedInProfileCommand => new DelegateCommand(async () =>
        {
            if (!string.IsNullOrEmpty(linkedInUrl))
            {
                try
                {
                    await Browser.OpenAsync(linkedInUrl, BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception)
                {
                }
            }
        });

        /// <summary>
        /// A map opens only when both coordinates are non-null and they are not both zero. For
        /// example, latitude 0 with longitude 31.2 opens, while 0 and 0 does not. The ?? 0d below
        /// only unwraps the nullable values that have already been checked.
        /// </summary>
        public DelegateCommand OpenPickupDeliveryLocationCommand => new DelegateCommand(async () =>
        {
            if (PickupLocation?.Longitude != null &&
                PickupLocation?.Latitude != null &&
                (PickupLocation?.Longitude != 0 ||
                 PickupLocation?.Latitude != 0))
            {
                try
                {
                    // Location takes latitude first and then longitude.
                    var location = new Location(PickupLocation.Latitude ?? 0d, PickupLocation.Longitude ?? 0d);
                    var options = new MapLaunchOptions
                    {
                        Name = AppResource.pickup
                    };
                    await Map.OpenAsync(location, options);
                }
                catch (Exception)
                {
                }
            }
        });

        /// <summary>
        /// This mirrors the pickup command for the drop-off leg, with the same coordinate check and
        /// the dropOff label as the map pin name.
        /// </summary>
        public DelegateCommand OpenDropOffDeliveryLocationCommand => new DelegateCommand(async () =>
        {
            if (DropOffLocation?.Longitude != null &&
                DropOffLocation?.Latitude != null &&
                (DropOffLocation?.Longitude != 0 ||
                 DropOffLocation?.Latitude != 0))
            {
                try
                {
                    var location = new Location(DropOffLocation.Latitude ?? 0d, DropOffLocation.Longitude ?? 0d);
                    var options = new MapLaunchOptions
                    {
                        Name = AppResource.dropOff
                    };
                    await Map.OpenAsync(location, options);
                }
                catch (Exception)
                {
                }
            }
        });

        /// <summary>
        /// The constructor only stores services and builds the commands that call private methods.
        /// Data loading waits for OnNavigation.
        /// </summary>
        public OwnerBookingDetailsPageViewModel(
            IPaymentService paymentService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager,
            IBookingService bookingService,
            IVehicleService vehicleService
        ) : base(navigationService,
            pageDialogService)
        {
            SessionManager = sessionManager;
            _userSettingsManager = userSettingsManager;
            _paymentService = paymentService;
            BookingService = bookingService;
            _vehicleService = vehicleService;
            // The string parameter is passed straight to ChangeViewMode, where "0" selects trip
            // details.
            ChangeViewModeCommand = new DelegateCommand<string>(async param => { await ChangeViewMode(param); });
            OpenDriverProfile = new DelegateCommand(
                async () => { await OpenRenterProfile(); }
            );
            OpenOwnerProfile = new DelegateCommand(
                async () => { await OpenCarOwnerProfile(); }
            );
        }

        /// <summary>
        /// Shows the loading indicator around navigation to the owner profile page and hides it
        /// once NavigateAsync returns.
        /// </summary>
        public async Task OpenCarOwnerProfile()
        {
            ShowLoading();
            await NavigationService.NavigateAsync("Vehicle_OwnerProfile");
            HideLoading();
        }

        /// <summary>
        /// Puts SelectedBooking into the shared StateManager under "BookingOwner" before
        /// navigating, so the value is in the store by the time the driver page opens.
        /// </summary>
        private async Task OpenRenterProfile()
        {
            StateManager.Instance.SetItem("BookingOwner", SelectedBooking);
            await NavigationService.NavigateAsync("Vehicle_DriverViewSelf");
        }

        /// <summary>
        /// "0" shows trip details. Any other string switches to the invoice view and fetches
        /// invoices again each time it is chosen, with loading shown for the duration.
        /// </summary>
        private async Task ChangeViewMode(string detailsOrInvoice)
        {
            ShowLoading();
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
        /// Maps the integer BookingStatus, plus whether the booking is an extension, to the header
        /// text. Some statuses also set StateMessage or BodyMessage. These texts are only ever
        /// assigned here, never cleared, so a status that sets none leaves earlier values in place.
        /// Statuses not listed leave HeaderTitle unchanged. The driver-name cases read
        /// DriverProfile, which OnNavigation has checked for null before calling this.
        /// </summary>
        public void DrawUi()
        {
            switch (SelectedBooking.BookingStatus)
            {
                case (int)BookingStatus.Pending:
                    HeaderTitle = SelectedBooking.IsBookingExtension
                        ? AppResource.pendingExtRequest
                        : AppResource.tripRequest;
                    break;
                case (int)BookingStatus.Confirmed:
                    HeaderTitle = SelectedBooking.IsBookingExtension
                        ? AppResource.acceptedExtRequest
                        : AppResource.acceptedRequest;
                    break;
                case (int)BookingStatus.Rejected:
                    HeaderTitle = SelectedBooking.IsBookingExtension
                        ? AppResource.rejectedExtRequest
                        : AppResource.rejectedRequest;
                    StateMessage = AppResource.youHaveRejected;
                    break;
                // PendingPayment and Finished share the confirmed header and set no state message.
                case (int)BookingStatus.PendingPayment:
                case (int)BookingStatus.Finished:
                    HeaderTitle = SelectedBooking.IsBookingExtension
                        ? AppResource.confirmedExtRequest
                        : AppResource.confirmedRequestHeader;
                    break;
                case (int)BookingStatus.Cancelled:
                    HeaderTitle = SelectedBooking.IsBookingExtension
                        ? AppResource.cancelledExtRequest
                        : AppResource.cancelledRequest;

                    // The cancellation reason chooses the state and body texts. A CancelledBy
                    // value not listed leaves them untouched.
                    switch (SelectedBooking?.CancelledBy)
                    {
                        case (int)CancelledBy.Owner:
                            StateMessage = AppResource.youHaveCancelled;
                            break;

                        case (int)CancelledBy.Driver:
                            // The driver's first name is inserted into the resource's format
                            // placeholder.
                            StateMessage =
                                string.Format(AppResource.driverHasCancelled, DriverProfile.FirstName);
                            break;

                        case (int)CancelledBy.Expired:
                            StateMessage = AppResource.thisRequestHasCancelled;
                            BodyMessage = AppResource.weHadToCancel;
                            break;

                        case (int)CancelledBy.AutoByAnotherBookingFromDriverAccepted:
                            StateMessage = AppResource.beQuickerNextTime;
                            BodyMessage = string.Format(AppResource.driverAnotherAcceptance, DriverProfile.FirstName);
                            break;

                        case (int)CancelledBy.AutoByAnotherBookingToOwnerAccepted:
                            StateMessage = AppResource.ownerAnotherAcceptance;
                            break;
                    }

                    break;
                case (int)BookingStatus.Expired:
                    HeaderTitle = AppResource.expiredRequest;

                    // Two expiry reasons have texts. The owner-did-not-accept case sets only
                    // BodyMessage, so StateMessage keeps whatever it held.
                    switch (SelectedBooking.ExpiredBy)
                    {
                        case (int)ExpiredBy.DriverDidNotPayAcceptedRequest:
                            StateMessage = AppResource.thisRequestHasExpired;
                            BodyMessage = AppResource.youCanRespond;
                            break;

                        case (int)ExpiredBy.OwnerDidNotAcceptPendingRequest:
                            BodyMessage = string.Format(AppResource.unfortunatelyDriver, DriverProfile.FirstName);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Parses the date of birth with the server format and floors the elapsed days divided by
        /// 365.2425. For example, 9,200 days gives 25.19, so Age is "25", and 9,131 days gives
        /// 24.9998, so Age is "24". The digits are formatted invariantly and then passed through
        /// NumbersHandler.ConvertToCurrentCulture.
        /// </summary>
        private void CalculateAge()
        {
            if (DriverProfile.DateOfBirth == null)
                return;

            DateTime date = new DateTimeHandler(
                DriverProfile.DateOfBirth
                , DateFormat.ServerFormat
            ).Date;

            // The local clock is used, so the result can shift by a day around a birthday
            // depending on the device time.
            TimeSpan elapsedTime = DateTime.Now - date;

            Age = NumbersHandler.ConvertToCurrentCulture(
                Math.Floor(
                        elapsedTime.TotalDays / 365.2425
                    )
                    .ToString(CultureInfo.InvariantCulture)
            );
        }

        /// <summary>
        /// Fetches invoices by the booking code and assigns InvoiceDetails even when the response
        /// data is null.
        /// </summary>
        private async Task CalculateInvoice()
        {
            var result = await _paymentService.GetBookingInvoices(SelectedBooking.BookingCode);

            InvoiceDetails = result.Data;

            // A copy of the detail list is bound only when it has at least one entry.
            if (InvoiceDetails?.InvoicesDetails?.Count > 0)
                InvoiceLines = new List<InvoiceDetails>(InvoiceDetails.InvoicesDetails);
        }

        /// <summary>
        /// For each leg whose booking data has AddressDetails, this binds that object, sets its
        /// DeliveryPrice to 10.0 and marks delivery as required. The later block then reads 10 as
        /// the marker for a delivered leg. With only pickup delivered, DeliveryRequiredIn keeps the
        /// pickup text. With both delivered, the combined text replaces it, and in either case the
        /// section title changes. DeliveryPrice is set on the object taken from SelectedBooking
        /// itself.
        /// </summary>
        private void SetDeliveryProperties()
        {
            if (SelectedBooking is null)
                return;

            // Resetting before the check stops a leg from a previous load staying bound when the
            // current booking has no address for it.
            PickupLocation = DeliveryLocation.Empty;
            if (SelectedBooking.PickUp?.AddressDetails != null)
            {
                PickupLocation = SelectedBooking.PickUp;
                PickupLocation.DeliveryPrice = 10.0;
                DeliveryRequiredIn = AppResource.ownerDeliveryDuringPickup;
                IsDeliveryRequired = true;
                PickupHeaderTitle = AppResource.deliveryRequiredText;
            }

            DropOffLocation = DeliveryLocation.Empty;
            if (SelectedBooking.DropOff?.AddressDetails != null)
            {
                DropOffLocation = SelectedBooking.DropOff;
                DropOffLocation.DeliveryPrice = 10.0;
                // When both legs are delivered, this drop-off text overwrites the pickup text, and
                // the combined text below replaces it in turn.
                DeliveryRequiredIn = AppResource.ownerDeliveryDuringDropoff;
                IsDeliveryRequired = true;
                DropoffHeaderTitle = AppResource.deliveryRequiredText;
            }

            // Either delivery titles the section; only both together take the combined
            // pickup-and-drop-off text in place of the single-leg texts set above.
            if (PickupLocation.DeliveryPrice == 10 || DropOffLocation.DeliveryPrice == 10)
            {
                if (PickupLocation.DeliveryPrice == 10 && DropOffLocation.DeliveryPrice == 10)
                    DeliveryRequiredIn = AppResource.ownerDeliveryDuringPickupAndDropoff;
                IsDeliveryRequired = true;
                DeliverySectionTitle = AppResource.deliveryRequiredText;
            }
            else
            {
                // When neither leg carries the marker, the flag is cleared only if both prices are
                // 0. Any other pair of prices leaves IsDeliveryRequired as it was.
                if (PickupLocation.DeliveryPrice == 0 && DropOffLocation.DeliveryPrice == 0)
                {
                    IsDeliveryRequired = false;
                }
            }
        }

        /// <summary>
        /// Turns the driver's extra info into display texts and visibility flags. It returns early
        /// when there is no ExtraInfo, so every flag keeps its previous or default value. It reads
        /// _user, so it must run after OnNavigation has loaded the user settings.
        /// </summary>
        private void SetExtraInfoProperties()
        {
            if (DriverProfile?.ExtraInfo is null)
                return;

            switch (DriverProfile.ExtraInfo.ProfessionStatus)
            {
                case ProfessionStatusType.UnEmployed:
                    IsProfessionStatusAvailable = true;
                    ProfessionStatus = AppResource.unemployed;
                    break;

                case ProfessionStatusType.Student:
                    IsProfessionStatusAvailable = true;
                    // A student is shown as the resource text alone, or as that text plus " @ "
                    // and the institute when one is given.
                    ProfessionStatus = string.IsNullOrEmpty(DriverProfile.ExtraInfo.StudentInstitute) ?
                                           AppResource.student :
                                           AppResource.student + " @ " + DriverProfile.ExtraInfo.StudentInstitute;
                    break;

                case ProfessionStatusType.Employed:
                    IsProfessionStatusAvailable = true;
                    // An employed driver shows the job title alone when the company is blank or
                    // whitespace, or "title @ company" otherwise.
                    ProfessionStatus = string.IsNullOrWhiteSpace(DriverProfile.ExtraInfo.EmploymentCompany) ?
                                           DriverProfile.ExtraInfo.EmploymentJobTitle :
                                           DriverProfile.ExtraInfo.EmploymentJobTitle + " @ " +
                                           DriverProfile.ExtraInfo.EmploymentCompany;
                    break;

                default:
                    IsProfessionStatusAvailable = false;
                    break;
            }

            switch (DriverProfile.ExtraInfo.MaritalStatus)
            {
                case MaritalStatusType.Single:
                    IsMaritalStatusAvailable = true;
                    MaritalStatus = AppResource.single;
                    break;

                case MaritalStatusType.MarriedNoKids:
                    IsMaritalStatusAvailable = true;
                    MaritalStatus = AppResource.marriedWithNoKids;
                    break;

                case MaritalStatusType.MarriedWithKids:
                    IsMaritalStatusAvailable = true;
                    MaritalStatus = AppResource.marriedWithKids;
                    break;

                default:
                    IsMaritalStatusAvailable = false;
                    break;
            }

            // This is true only for a non-null, non-empty list. The ?? fallback below makes the
            // loop skip a null list instead of throwing.
            IsSocialLinkAvailable = DriverProfile.ExtraInfo.SocialProfiles?.Count > 0;
            foreach (var profile in DriverProfile.ExtraInfo.SocialProfiles ?? new List<SocialProfile>())
            {
                // Only Facebook and LinkedIn entries are handled, and other platforms are ignored.
                // If a platform appears twice, the later entry's URL wins.
                switch (profile.Platform)
                {
                    case SocialMediaPlatformType.Facebook:
                        facebookUrl = profile.PlatformUserUrl;
                        ImageFacebook = "facebook_blue.png";
                        // The visit flag depends on whether the signed-in user has their own
                        // Facebook URL in settings, not on the driver's URL.
                        IsFaceBookVisit = !string.IsNullOrWhiteSpace(_user.FacebookUserUrl);
                        FaceBookConnectedStatus = AppResource.connected;

                        break;
                    case SocialMediaPlatformType.LinkedIn:
                        linkedInUrl = profile.PlatformUserUrl;
                        ImageLinkedIn = "linkedin_blue.png";
                        IsLinkedInVisit = !string.IsNullOrWhiteSpace(_user.LinkedInUserUrl);
                        LinkedinConnectStatus = AppResource.connected;
                        break;
                }
            }
        }

        /// <summary>
        /// All loading happens only for a new navigation. Other modes just show and hide the
        /// loading indicator.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            if (navigationMode == NavigationMode.New)
            {
                // User settings are read before anything else because SetExtraInfoProperties uses
                // them for the visit flags.
                _user = await _userSettingsManager.GetSettings();

                NavParams = parameters;

                // Without a BookingOwner parameter, the booking is fetched by BookingCode. Codes
                // starting with "EXB", compared ordinally, use the extension endpoint. If neither
                // parameter is present, SelectedBooking keeps its current value.
                if (!parameters.TryGetValue("BookingOwner", out BookingOwner selectedBooking))
                {
                    if (parameters.TryGetValue("BookingCode", out string bookingCode))
                    {
                        if (bookingCode.StartsWith("EXB", StringComparison.Ordinal))
                        {
                            var bookingResponse =
                                await BookingService.GetOwnerExtendedBookingDetails(bookingCode);

                            if (bookingResponse.Data != null)
                                SelectedBooking = new BookingOwner(bookingResponse.Data);
                        }
                        else
                        {
                            var bookingResponse = await BookingService.GetOwnerBookingDetails(bookingCode);

                            if (bookingResponse.Data != null)
                                SelectedBooking = new BookingOwner(bookingResponse.Data);
                        }
                    }
                }
                else
                {
                    // A passed booking is bound at once, then refreshed from the matching endpoint
                    // when it has a code. If a refresh returns no data, the passed object stays.
                    SelectedBooking = selectedBooking;
                    if (selectedBooking?.BookingCode != null)
                        if (selectedBooking.IsBookingExtension)
                        {
                            var bookingResponse =
                                await BookingService.GetOwnerExtendedBookingDetails(SelectedBooking?.BookingCode);

                            if (bookingResponse.Data != null)
                                SelectedBooking = new BookingOwner(bookingResponse.Data);
                        }
                        else
                        {
                            var bookingResponse =
                                await BookingService.GetOwnerBookingDetails(SelectedBooking?.BookingCode);

                            if (bookingResponse.Data != null)
                                SelectedBooking = new BookingOwner(bookingResponse.Data);
                        }
                }

                if (SelectedBooking != null)
                {
                    // Both requests start before either is awaited, so the driver and vehicle
                    // lookups run at the same time.
                    var driverResponseTask = _vehicleService.GetDriverData(SelectedBooking.DriverId);
                    var carDetailsTask =
                        _vehicleService.GetVehiclesDetails(SelectedBooking.VehicleSummary.Code, null, null);

                    var driverResponse = await driverResponseTask;

                    var carDetails = await carDetailsTask;

                    DriverProfile = driverResponse.Data;
                    VehicleDetails = carDetails.Data;
                    // The package object is copied as is. A null KmPackage hides the package
                    // section through IsKMPackageRequired.
                    IsKMPackageRequired = SelectedBooking.KmPackage != null;
                    SelectedKMPackage = SelectedBooking?.KmPackage;
                }

                // The total is formatted invariantly, so 1250.5 becomes "1250.5" in the text
                // "accept - currency 1250.5", and the whole string is then converted with
                // NumbersHandler. With no booking, the currency and the amount are both empty.
                AcceptButtonText = NumbersHandler.ConvertToCurrentCulture(
                    AppResource.acceptRequestText + " - " +
                    (SelectedBooking != null ? AppResource.egp : "") +
                    " " + SelectedBooking?.TotalEarnings.ToString(CultureInfo.InvariantCulture));
                // Each step below reads DriverProfile and VehicleDetails, so a missing booking or a
                // failed lookup stops the load here.
                if (SelectedBooking is null || DriverProfile is null || VehicleDetails is null)
                {
                    HideLoading();
                    return;
                }

                // The helpers run before DrawUi. Age, delivery and extra info are independent of
                // each other, but all three need DriverProfile or SelectedBooking to be set.
                CalculateAge();
                SetDeliveryProperties();
                SetExtraInfoProperties();

                // The registration date is parsed with the plain date format and shown in its
                // localized form after the member-since text.
                var registrationDate = new DateTimeHandler(DriverProfile.RegistrationDate,
                    DateFormat.Date).Localized;
                RegistrationDate = $"{AppResource.memberSince} {registrationDate}";
                DriverRate = MathUtilities.Ceiling(DriverProfile.RatingAverage, 5f);
                DriverImage = ImageManager.GetImageSource(DriverProfile.Image, "profile.png", ImageSize.Profile);

                // VehicleImage is taken from the vehicle's profile image URL. VechileName and
                // PlateNumber both receive the plate number, and PlateNumber falls back to an
                // empty string.
                VehicleImage = VehicleDetails.Images.ProfileImage.Url;
                VechileName = VehicleDetails.License.PlateNumber;
                PlateNumber = VehicleDetails?.License?.PlateNumber ?? "";
                VehicleRate = VehicleDetails?.VehicleRate ?? 0;
                // DrawUi comes last so its texts reflect the booking after any refresh from the
                // service.
                DrawUi();
            }

            // The indicator is hidden here on every path except the early return, which hides it
            // itself.
            HideLoading();
        }

        /// <summary>
        /// Entry from a push notification: codes starting with "EXB" use the extension details
        /// endpoint. If nothing is found, an alert is shown and the page goes back.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            // Loading is shown before the booking is looked up. OnNavigation, called below, shows
            // and hides its own indicator inside this span.
            ShowLoading();
            if (parameters.ContainsKey("BookingCode"))
            {
                var bookingCode = parameters.GetValue<string>("BookingCode");
                BookingOwner bookingOwner = null;
                if (bookingCode != null && bookingCode.StartsWith("EXB", StringComparison.Ordinal))
                {
                    var extendedResponse = await BookingService.GetOwnerExtendedBookingDetails(bookingCode);
                    if (extendedResponse.Data != null)
                        bookingOwner = new BookingOwner(extendedResponse.Data);
                }
                else
                {
                    var bookingResponse = await BookingService.GetOwnerBookingDetails(bookingCode);
                    if (bookingResponse.Data != null)
                        bookingOwner = new BookingOwner(bookingResponse.Data);
                }

                if (bookingOwner is null)
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.noRequestFound, Core.FE.XAM.Resources.AppResource.ok);
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // The fetched booking is wrapped as the BookingOwner parameter and run through
                    // OnNavigation as a new navigation, reusing the full load. Because it has a
                    // code, OnNavigation refreshes it once more from the service.
                    var navParams = new NavigationParameters
                        {
                            { "BookingOwner", bookingOwner }
                        };
                    await OnNavigation(navParams, NavigationMode.New);
                }

                // HideLoading is reached only inside the BookingCode branch, after either the
                // alert with back navigation or the full load.
                HideLoading();
            }
        }
    }
}
