/*
 * Turns raw push notification payloads into in-app reactions for users acting as driver or car
 * owner. Each public handler builds a PushNotification from the payload dictionary and reads the
 * user's settings, and the received path also reads the session. A switch on the notification type
 * then yields a PushNotificationAction holding an alert button label, an optional route and
 * navigation parameters. The received switch also publishes Prism events and sends analytics. The
 * handler shows an alert or navigates on the main thread. If the type belongs to the other role,
 * it publishes a role-switch event instead of navigating. Meanwhile it reports the message's
 * Received or Tapped status, awaiting that call before returning, and passes every exception to
 * the injected exception handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Events;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Services.Messaging;
using Dalberex.Resources;
using Xamarin.Essentials;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Dalberex.Constants;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Settings;
using Dalberex.Common.Converters;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using MessageStatusEnum = Dalberex.Modules.Messaging.Enums.MessageStatus;
using Segment;

namespace Dalberex.Handlers
{
    /// <summary>
    /// All fields are readonly and set once, so each call works only from its payload, the injected
    /// services and the session and settings it loads. Concurrent notifications share no state
    /// inside this class.
    /// </summary>
    class MessagingHandler : IMessagingHandler
    {
        /// <summary>
        /// Supplies MainPage. While it is null, the received and tapped handlers skip every alert
        /// and navigation and only report status.
        /// </summary>
        private readonly IApplicationProvider _applicationProvider;
        /// <summary>
        /// Carries the role-switch, booking, trip, vehicle and document events that this class
        /// publishes for other parts of the app to subscribe to.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Only ever called through MainThread.InvokeOnMainThreadAsync, because push callbacks are
        /// not guaranteed to run on the UI thread.
        /// </summary>
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Shows one-button alerts for notifications without a route and two-button confirmations
        /// for received notifications with a route.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Receives the Received or Tapped status for a notification's Code as a one-item batch.
        /// </summary>
        private readonly IMessagingService _messageService;
        private readonly ISessionManager _sessionManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IFacebookTracker _facebookTracker;
        private readonly IFirebaseTracker _firebaseTracker;
        /// <summary>
        /// Builds the PushNotification model that every handler reads Type, Code, Title, Body,
        /// Alert and ExtraParams from.
        /// </summary>
        private readonly IPushNotificationFactory _pushNotificationFactory;
        /// <summary>
        /// Gets every exception caught by the three public handlers. None of them rethrow, so
        /// callers never see a failure.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;

        /// <summary>
        /// Receives all collaborators from the container and only stores them, with no null checks
        /// and no other work.
        /// </summary>
        public MessagingHandler(IApplicationProvider applicationProvider, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService pageDialogService, IMessagingService messageService, ISessionManager sessionManager, IUserSettingsManager userSettingsManager, IFacebookTracker facebookTracker, IFirebaseTracker firebaseTracker, IPushNotificationFactory pushNotificationFactory, IExceptionHandler exceptionHandler)
        {
            _applicationProvider = applicationProvider;
            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _messageService = messageService;
            _sessionManager = sessionManager;
            _userSettingsManager = userSettingsManager;
            _facebookTracker = facebookTracker;
            _firebaseTracker = firebaseTracker;
            _pushNotificationFactory = pushNotificationFactory;
            _exceptionHandler = exceptionHandler;
        }

        /// <summary>
        /// Decides whether a notification targets the other role than the one the user is acting
        /// as. A DrarinoTypes type seen as CarOwner publishes a switch to Driver. An OwnerTypes
        /// type seen as Driver publishes a switch to CarOwner. Both return true, and callers then
        /// return without navigating. Any other combination, including a type in neither list,
        /// publishes nothing and returns false. Example: a Driver receiving a type listed in
        /// OwnerTypes gets SwitchRoleEvent(CarOwner) and the caller stops.
        /// </summary>
        bool CheckSwitchRole(string notificationType, UserRole currentRole)
        {
            if (PushNotificationTypes.DrarinoTypes.Contains(notificationType) && currentRole == UserRole.CarOwner)
            {
                // The published value is the role the notification targets, not the user's current
                // role.
                _eventAggregator.GetEvent<SwitchRoleEvent>().Publish(UserRole.Driver);
                return true;
            }
            else if (PushNotificationTypes.OwnerTypes.Contains(notificationType) && currentRole == UserRole.Driver)
            {
                _eventAggregator.GetEvent<SwitchRoleEvent>().Publish(UserRole.CarOwner);
                return true;
            }
            // Callers pass a role only when it is not None, so None never reaches this method.
            return false;
        }

        /// <summary>
        /// Sends a named Segment track event for a signed-in user and does nothing for a null or
        /// anonymous session. The Track call runs synchronously before the already completed task
        /// is returned. Switch cases can therefore call it without awaiting and lose nothing by
        /// dropping the task.
        /// </summary>
        static Task TrackVerification(UserSession userSession, UserSettings userSettings, string eventName)
        {
            if (userSession != null && !userSession.IsAnonymous)
            {
                // The user id is the sanitized Segment id derived from the settings, not from the
                // session. The properties are the user data from the settings, flattened, sent
                // with the shared Segment context.
                Analytics.Client.Track(Common.Helpers.UserSessionHelper.GetSanitizedUserSettingsSegmentId(userSettings), eventName, ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings).Flatten(), Dalberex.Common.Settings.Settings.SegmentContext);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shared outcome for several received types: confirming the alert opens the contact-us
        /// screen, with a matching button label. These cases add no parameters beyond
        /// NavigationFromPush.
        /// </summary>
        static void AddContactUsRouteAndButton(PushNotificationAction pushAction)
        {
            pushAction.Route = "Vehicle_ContactUs";
            pushAction.AlertConfirmButtonName = AppResource.contactUs;
        }

        /// <summary>
        /// Maps a received notification to its action and also performs side effects that the
        /// tapped mapping lacks: Prism events, Segment verification tracking, and Facebook/Firebase
        /// checkout or purchase tracking. It starts from defaults, and each case overrides only
        /// what it needs. A type with no case keeps the defaults. The mapping runs before any
        /// alert, so the events and analytics fire as soon as the payload arrives. They fire
        /// whether or not the user confirms, and even when no main page exists.
        /// </summary>
        PushNotificationAction ReceivedPushNotificationLogicHandler(PushNotification pushNotification, UserRole? userRole, UserSession userSession, UserSettings userSettings)
        {
            // Route stays null unless a case sets it. The caller then shows a one-button alert
            // labelled with AlertConfirmButtonName instead of asking to navigate.
            var pushAction = new PushNotificationAction
            {
                HasAlert = pushNotification.Alert,
                AlertConfirmButtonName = AppResource.dismiss,
                Route = null
            };

            // Every result carries NavigationFromPush = true. Cases add codes copied from
            // ExtraParams under page-facing keys, for example booking_code becomes BookingCode.
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("NavigationFromPush", true);

            // Example: a BK-ACP payload with booking_code B-12 for a signed-in user yields button
            // Check, route Booking_BookingDetails and parameters {NavigationFromPush: true,
            // BookingCode: B-12}. It also sends BeginCheckout to both trackers and publishes
            // PendingRequestForDriverAcceptedEvent. Codes are read with the indexer. If that
            // lookup throws, the exception reaches the public handler's catch and no alert is
            // shown.
            switch (pushNotification.Type)
            {
                #region Navigation types

                // if booking request is pending, navigate user to booking details screen
                case "BR-PND-EXP-D":
                    // This type goes to Booking_BookingDetails, while the next group goes to
                    // Booking_OwnerBookingDetails. Both pass booking_code as BookingCode.
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    pushAction.Route = "Booking_BookingDetails";
                    break;
                case "BR-PND-EXP-O":
                case "UD-OWN-BK-EXPW-1":
                case "UD-OWN-BK-EXPW-2":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    pushAction.Route = "Booking_OwnerBookingDetails";
                    break;
                // scheduled or in-progress trip retry
                case "TRP-INT_RTRY":
                    pushAction.AlertConfirmButtonName = AppResource.view;
                    pushAction.Route = "Trip_OwnerStartTrip";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "TRP-CMP-O":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_DropOffSuccessful";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "CAR-REACT":
                    // Publishes VehicleStateChangedEvent only. With no route, the user sees at
                    // most a Dismiss alert.
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                #endregion
                #region Rejected Criminal record
                case "DRV-CRMNL-REJ":
                case "DRV-CRMNL-REJFAKE":
                case "DRV-CRMNL-REJ-PUNCLEAR":
                case "DRV-CRMNL-REJINVALID":
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    pushAction.Route = "Payment_PreferredPaymentMethod";
                    // The event is published on receipt only; tapping these types later routes to
                    // the same page without republishing it.
                    _eventAggregator.GetEvent<SupportingDocumentRejected>().Publish();
                    break;
                #endregion
                #region Reject or Accept Booking
                case "BK-SNT":
                case "UD-OWN-RJW-BK-1":
                case "UD-OWN-RJW-BK-2":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Booking_OwnerBookingDetails";
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    // Besides the route, PendingRequestForOwnerUpdatedEvent is published
                    // immediately, before the user answers the alert.
                    _eventAggregator.GetEvent<PendingRequestForOwnerUpdatedEvent>().Publish();
                    break;
                case "UD-OWN-RJ-BK-1":
                case "UD-OWN-RJ-BK-2":
                case "UD-OWN-BK-EXP-1":
                case "UD-OWN-BK-EXP-2":
                case "UD-OWN-CNL-ACP-BK-1":
                    // No booking code is passed; the contact-us route needs only
                    // NavigationFromPush.
                    AddContactUsRouteAndButton(pushAction);
                    break;
                // navigate to accepted booking screen
                case "BK-ACP":
                case "UD-DRV-PMNT-EXPW":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Booking_BookingDetails";
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    // Analytics run before the event is published. The analytics helper re-reads
                    // booking_code with TryGetValue and sends nothing if the key is absent.
                    ReportBookingAcceptedAnalytics(pushNotification, userSession, userSettings);
                    _eventAggregator.GetEvent<PendingRequestForDriverAcceptedEvent>().Publish();
                    break;
                #endregion
                // BR-CNF only publishes BookingConfirmedEvent. BR-CNF-D below publishes the same
                // event and also routes to trip details.
                case "BR-CNF":
                    _eventAggregator.GetEvent<BookingConfirmedEvent>().Publish();
                    break;
                case "BR-CNF-O":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    pushAction.Route = "Trip_OwnerTripDetails";
                    break;
                case "BR-CNF-D":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    pushAction.Route = "Trip_TripDetails";
                    _eventAggregator.GetEvent<BookingConfirmedEvent>().Publish();
                    break;
                case "UD-DRV-CNL-PND-BK":
                case "UD-DRV-CNL-CNF-BK":
                case "UD-DRV-PMNT-EXP":
                    AddContactUsRouteAndButton(pushAction);
                    break;
                // Analytics only, with no route, so any alert has a single Dismiss button.
                case "BK-ACP_OTHR-CNL":
                    ReportBookingAcceptedAnalytics(pushNotification, userSession, userSettings);
                    break;
                #region Inspection Notification
                case "TRP-INT":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_OwnerViewInspection";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                #endregion
                #region Renting Lifecycle
                // trip completed
                case "TRP-CMP":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_DriverEndTripDetails";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "TRP-STR":
                    // TRP-STR only reports the trip start. TRP-STR-D below reports it too and also
                    // offers the driver home route.
                    ReportTripStartedAnalytics(pushNotification, userSession, userSettings);
                    break;
                case "TRP-STR-D":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    // Dalberex_DriverHome is one of the two routes that callers navigate to
                    // absolutely, under a /NavigationPage/ prefix.
                    pushAction.Route = "Dalberex_DriverHome";
                    ReportTripStartedAnalytics(pushNotification, userSession, userSettings);
                    break;
                #endregion
                #region Approve or Reject of Car
                case "CAR-ACT":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                // These suspension and activation types route to Dalberex_HelpCenter, not to the
                // Vehicle_ContactUs route of the shared helper, although the button label is the
                // same.
                case "CAR-SSP":
                    pushAction.Route = "Dalberex_HelpCenter";
                    pushAction.AlertConfirmButtonName = AppResource.contactUs;
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                #endregion
                #region User Profile Push notifications
                case "USR-ACT":
                    pushAction.Route = "Dalberex_HelpCenter";
                    pushAction.AlertConfirmButtonName = AppResource.contactUs;
                    break;
                case "USR-SSP":
                    pushAction.Route = "Dalberex_HelpCenter";
                    pushAction.AlertConfirmButtonName = AppResource.contactUs;
                    break;
                case "USR-RACT-D":
                    AddContactUsRouteAndButton(pushAction);
                    break;
                case "UD-DRV-ACNT-SPN":
                    AddContactUsRouteAndButton(pushAction);
                    break;
                case "UD-OWN-ACNT-SPN":
                    AddContactUsRouteAndButton(pushAction);
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Driving License
                // Combined verification types publish each matching document event in turn and set
                // no route.
                case "DRV-L-VRF_NAT-VRF":
                    _eventAggregator.GetEvent<IdentificationDocumentVerified>().Publish();
                    _eventAggregator.GetEvent<DrivingLicenseDocumentVerified>().Publish();
                    break;
                case "DRV-L-VRF_NAT-VRF_CRMNL-VRF":
                    _eventAggregator.GetEvent<IdentificationDocumentVerified>().Publish();
                    _eventAggregator.GetEvent<DrivingLicenseDocumentVerified>().Publish();
                    _eventAggregator.GetEvent<SupportingDocumentVerified>().Publish();
                    break;
                // DRV-L-EXP and EX-DRV-LIC both publish DrivingLicenseDocumentExpired but go to
                // different pages. Only EX-DRV-LIC sends a Segment event.
                case "DRV-L-EXP":
                    pushAction.Route = "Identity_DrivingLicense";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    _eventAggregator.GetEvent<DrivingLicenseDocumentExpired>().Publish();
                    break;
                case "DRV-L-REJ":
                case "DRV-L-REJINVALID":
                case "DRV-L-REJFAKE":
                case "DRV-L-REJ-PUNCLEAR":
                    pushAction.Route = "Identity_DrivingLicense";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    _eventAggregator.GetEvent<DrivingLicenseDocumentRejected>().Publish();
                    break;
                case "DRV-L-VRF":
                    pushAction.Route = "Identity_DriverProfile";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    _eventAggregator.GetEvent<DrivingLicenseDocumentVerified>().Publish();
                    break;
                case "EX-DRV-LIC":
                    pushAction.Route = "Identity_DriverProfile";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    // TrackVerification returns a completed task, so the ignored result loses no
                    // work.
                    TrackVerification(userSession, userSettings, "Driver Driving License Expired");
                    _eventAggregator.GetEvent<DrivingLicenseDocumentExpired>().Publish();
                    break;
                #endregion
                #region Vehicle Document Notification - Vehicle License
                case "CAR-L-EXP":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    // A marker parameter with the same key and value. Only the vehicle license and
                    // inspection certificate cases add it.
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                case "CAR-L-REJ":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                case "CAR-L-VRF":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - National ID
                case "NAT-REJ":
                case "NAT-REJ-EXP":
                case "NAT-REJ-IDOC":
                case "NAT-REJ-PUNCLEAR":
                    pushAction.Route = "Identity_VerifyAccount";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    _eventAggregator.GetEvent<IdentificationDocumentRejected>().Publish();
                    break;
                case "NAT-VRF":
                case "user_nat_ver":
                    // With a null role, or any role other than CarOwner or Driver, the route stays
                    // null and only a Check alert appears. The event is still published.
                    if (userRole != null)
                    {
                        switch (userRole.Value)
                        {
                            case UserRole.CarOwner:
                                pushAction.Route = "Identity_CarOwnerProfile";
                                break;
                            case UserRole.Driver:
                                pushAction.Route = "Identity_DriverProfile";
                                break;
                        }
                    }
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    _eventAggregator.GetEvent<IdentificationDocumentVerified>().Publish();
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Driver Profile Document
                case "DRV-VERF":
                    // Same role-based route choice as NAT-VRF, but this case publishes no event.
                    if (userRole != null)
                    {
                        switch (userRole.Value)
                        {
                            case UserRole.CarOwner:
                                pushAction.Route = "Identity_CarOwnerProfile";
                                break;
                            case UserRole.Driver:
                                pushAction.Route = "Identity_DriverProfile";
                                break;
                        }
                    }
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Car Inspection Certificate
                case "CAR-INP-VRF":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    // Tracks the verification on receipt. The rejection case below only routes.
                    TrackVerification(userSession, userSettings, "Car inspection certificate");
                    break;
                case "CAR-INP-REJ":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Motor Vehicle Document (Register Logbook)
                case "CAR-VRF":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    _eventAggregator.GetEvent<VehicleStateChangedEvent>().Publish();
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - ALREDOR
                case "USR-VRF_CAR-VRF_NAC-NOT":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.uploadAlredorResults;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "USR-VRF_CAR-VRF_NAC-VRF":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.publish;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "CAR-REJ":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.editCarListing;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "CAR-VRF_NAC-NOT":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.uploadAlredorResults;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                // Only tracks. With no route and no event, the user sees at most a Dismiss alert.
                case "CAR-VRF_NAC-VRF":
                    TrackVerification(userSession, userSettings, "Car inspection certificate");
                    break;
                // The Retry button reopens Trip_PickUpCar for the trip in trip_code.
                case "INS-RET-O":
                    pushAction.Route = "Trip_PickUpCar";
                    pushAction.AlertConfirmButtonName = AppResource.retry;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "CAR-VRF_NAC-NOT_OPTIONL":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.publish;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                #endregion
                #region INSURANCE EXPIRED, UPLOAD NEW DOC
                // The insurance expiry types only track, with no route and no event.
                case "EX-INS-O":
                case "EX-INS-STD_O":
                case "EX-INS-PRM_O":
                    TrackVerification(userSession, userSettings, "Personal insurance document Expired");
                    break;
                #endregion
                #region Document Verified
                case "DRV-CRMNL-VRF":
                    TrackVerification(userSession, userSettings, "Supporting documents got verified");
                    _eventAggregator.GetEvent<SupportingDocumentVerified>().Publish();
                    break;
                #endregion
                #region PushNotification Other File
                // Listed with no action, they behave like unlisted types: Dismiss button, no
                // route, and only NavigationFromPush in the parameters.
                case "CNFRM-BR-CNL-O":
                    break;
                case "CNFRM-BR-CNL-AD":
                    break;
                #endregion
            }
            // Parameters are attached even when there is no route; callers use them only when
            // navigating.
            pushAction.NavigationParameter = parameters;
            return pushAction;
        }

        /// <summary>
        /// Maps a tapped notification to an action with mostly the same routes and parameters as
        /// the received mapping, but with no events and no analytics. Several types that get a
        /// route when received, such as BR-PND-EXP-O and the contact-us types, have no route here,
        /// so tapping them only shows a Dismiss alert. HandleTappedNotification uses only Route and
        /// NavigationParameter and ignores the button name and HasAlert set here.
        /// </summary>
        PushNotificationAction TappedPushNotificationLogicHandler(PushNotification pushNotification, UserRole? userRole)
        {
            var pushAction = new PushNotificationAction
            {
                HasAlert = pushNotification.Alert,
                AlertConfirmButtonName = AppResource.dismiss,
                Route = null
            };

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("NavigationFromPush", true);

            // Example: tapping CAR-L-REJ with vehicle_code V-7 gives route
            // Vehicle_AddVehicleLicense and parameters {NavigationFromPush: true, VehicleCode:
            // V-7, EditMyVehicleMenuPageViewModel: EditMyVehicleMenuPageViewModel}. The caller
            // navigates there with no confirmation dialog.
            switch (pushNotification.Type)
            {
                #region Navigation types

                // if booking request is pending, navigate user to booking details screen
                case "BR-PND-EXP-D":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    pushAction.Route = "Booking_BookingDetails";
                    break;
                // scheduled or in-progress trip retry
                case "TRP-INT_RTRY":
                    pushAction.AlertConfirmButtonName = AppResource.view;
                    pushAction.Route = "Trip_OwnerStartTrip";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "TRP-CMP-O":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_DropOffSuccessful";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                #endregion
                #region Rejected Criminal record
                case "DRV-CRMNL-REJ":
                case "DRV-CRMNL-REJFAKE":
                case "DRV-CRMNL-REJ-PUNCLEAR":
                case "DRV-CRMNL-REJINVALID":
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    pushAction.Route = "Payment_PreferredPaymentMethod";
                    // No SupportingDocumentRejected event here; that is published only on receipt.
                    break;
                #endregion
                #region Reject or Accept Booking
                case "BK-SNT":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Booking_OwnerBookingDetails";
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    break;
                // navigate to accepted booking screen
                case "BK-ACP":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Booking_BookingDetails";
                    parameters.Add("BookingCode", pushNotification.ExtraParams["booking_code"]);
                    break;
                #endregion
                case "BR-CNF-O":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    pushAction.Route = "Trip_OwnerTripDetails";
                    break;
                case "BR-CNF-D":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    pushAction.Route = "Trip_TripDetails";
                    break;
                #region Inspection Notification
                case "TRP-INT":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_OwnerViewInspection";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                #endregion
                #region Renting Lifecycle
                // trip completed
                case "TRP-CMP":
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    pushAction.Route = "Trip_DriverEndTripDetails";
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "TRP-STR-D":
                    pushAction.AlertConfirmButtonName = AppResource.viewTrip;
                    pushAction.Route = "Dalberex_DriverHome";
                    break;
                #endregion
                #region Approve or Reject of Car
                case "CAR-ACT":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "CAR-SSP":
                    pushAction.Route = "Dalberex_HelpCenter";
                    pushAction.AlertConfirmButtonName = AppResource.contactUs;
                    break;
                #endregion
                #region User Profile Push notifications
                case "USR-SSP":
                    pushAction.Route = "Dalberex_HelpCenter";
                    pushAction.AlertConfirmButtonName = AppResource.contactUs;
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Driving License
                case "DRV-L-EXP":
                    pushAction.Route = "Identity_DrivingLicense";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    break;
                case "DRV-L-REJ":
                case "DRV-L-REJINVALID":
                case "DRV-L-REJFAKE":
                case "DRV-L-REJ-PUNCLEAR":
                    pushAction.Route = "Identity_DrivingLicense";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    break;
                case "DRV-L-VRF":
                    pushAction.Route = "Identity_DriverProfile";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    break;
                case "EX-DRV-LIC":
                    pushAction.Route = "Identity_DriverProfile";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    break;
                #endregion
                #region Vehicle Document Notification - Vehicle License
                case "CAR-L-EXP":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                case "CAR-L-REJ":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                case "CAR-L-VRF":
                    pushAction.Route = "Vehicle_AddVehicleLicense";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - National ID
                case "NAT-REJ":
                case "NAT-REJ-EXP":
                case "NAT-REJ-IDOC":
                case "NAT-REJ-PUNCLEAR":
                    pushAction.Route = "Identity_VerifyAccount";
                    pushAction.AlertConfirmButtonName = AppResource.edit;
                    break;
                case "NAT-VRF":
                case "user_nat_ver":
                    // With no role the route stays null. The tapped handler then shows a Dismiss
                    // alert, and it would not have navigated without a role anyway.
                    if (userRole != null)
                    {
                        switch (userRole.Value)
                        {
                            case UserRole.CarOwner:
                                pushAction.Route = "Identity_CarOwnerProfile";
                                break;
                            case UserRole.Driver:
                                pushAction.Route = "Identity_DriverProfile";
                                break;
                        }
                    }
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Driver Profile Document
                case "DRV-VERF":
                    if (userRole != null)
                    {
                        switch (userRole.Value)
                        {
                            case UserRole.CarOwner:
                                pushAction.Route = "Identity_CarOwnerProfile";
                                break;
                            case UserRole.Driver:
                                pushAction.Route = "Identity_DriverProfile";
                                break;
                        }
                    }
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Car Inspection Certificate
                case "CAR-INP-VRF":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                case "CAR-INP-REJ":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.resubmit;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    parameters.Add("EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel");
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - Motor Vehicle Document (Register Logbook)
                case "CAR-VRF":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.check;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                #endregion
                #region DOCUMENT NOTIFICATION - ALREDOR
                case "USR-VRF_CAR-VRF_NAC-NOT":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.uploadAlredorResults;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "USR-VRF_CAR-VRF_NAC-VRF":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.publish;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "CAR-REJ":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.editCarListing;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "CAR-VRF_NAC-NOT":
                    pushAction.Route = "Vehicle_AutoCareInspection";
                    pushAction.AlertConfirmButtonName = AppResource.uploadAlredorResults;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                case "INS-RET-O":
                    pushAction.Route = "Trip_PickUpCar";
                    pushAction.AlertConfirmButtonName = AppResource.retry;
                    parameters.Add("TripCode", pushNotification.ExtraParams["trip_code"]);
                    break;
                case "CAR-VRF_NAC-NOT_OPTIONL":
                    pushAction.Route = "Vehicle_VehicleDetails";
                    pushAction.AlertConfirmButtonName = AppResource.publish;
                    parameters.Add("VehicleCode", pushNotification.ExtraParams["vehicle_code"]);
                    break;
                #endregion
                #region PushNotification Other File
                // Explicit no-op cases that behave exactly like types with no case.
                case "CNFRM-BR-CNL-O":
                    break;
                case "CNFRM-BR-CNL-AD":
                    break;
                case "BR-PND-EXP-O":
                    break;
                case "CAR-VRF-PER-INS":
                    break;
                case "CAR-REG-PER-INS":
                    break;
                case "CAR-REG-PER-INS-REAS2":
                    break;
                case "DRV-CRMNL-VRF":
                    break;
                #endregion
            }
            // Parameters are returned even when no route was set.
            pushAction.NavigationParameter = parameters;
            return pushAction;
        }

        /// <summary>
        /// Reports Received for the notification's Code. The received handler starts this before
        /// showing anything.
        /// </summary>
        async Task UpdateReceivedNotification(PushNotification pushNotification)
        {
            await UpdateNotificationStatus(pushNotification.Code, MessageStatusEnum.Received);
        }

        /// <summary>
        /// Reports Tapped for the notification's Code. The tapped and deleted handlers both use it.
        /// </summary>
        async Task UpdateTappedNotification(PushNotification pushNotification)
        {
            await UpdateNotificationStatus(pushNotification.Code, MessageStatusEnum.Tapped);
        }

        /// <summary>
        /// Wraps one status in a single-item list for the messaging service. The default of Tapped
        /// applies only when the status is omitted, and both wrappers pass it explicitly.
        /// </summary>
        async Task UpdateNotificationStatus(string pushNotificationCode, MessageStatusEnum status = MessageStatusEnum.Tapped)
        {
            await _messageService.UpdateMessageStatus(new List<MessageStatus>
            {
                new MessageStatus
                {
                    MessageCode = pushNotificationCode,
                    Status = status
                }
            });
        }

        /// <summary>
        /// Sends a Purchase event with the trip code to both Facebook and Firebase, keyed by the
        /// user id from settings. It returns early for a null or anonymous session. It sends
        /// nothing when trip_code is absent, because it uses TryGetValue rather than the indexer.
        /// </summary>
        void ReportTripStartedAnalytics(PushNotification pushNotification, UserSession userSession, UserSettings userSettings)
        {
            if (userSession == null || userSession.IsAnonymous)
            {
                return;
            }

            if (pushNotification.ExtraParams.TryGetValue("trip_code", out var tripCode))
            {
                _facebookTracker.Track(userSettings.UserId, "Purchase", new Dictionary() { { "Trip Code", tripCode } });
                _firebaseTracker.Track(userSettings.UserId, "Purchase", new Dictionary() { { "Trip Code", tripCode } });
            }
        }

        /// <summary>
        /// Same pattern as the trip-start report but sends BeginCheckout with the booking code.
        /// Called from both the BK-ACP group and BK-ACP_OTHR-CNL on receipt.
        /// </summary>
        void ReportBookingAcceptedAnalytics(PushNotification pushNotification, UserSession userSession, UserSettings userSettings)
        {
            if (userSession == null || userSession.IsAnonymous)
            {
                return;
            }

            if (pushNotification.ExtraParams.TryGetValue("booking_code", out var bookingCode))
            {
                _facebookTracker.Track(userSettings.UserId, "BeginCheckout", new Dictionary() { { "Booking Code", bookingCode } });
                _firebaseTracker.Track(userSettings.UserId, "BeginCheckout", new Dictionary() { { "Booking Code", bookingCode } });
            }
        }

        /// <summary>
        /// Handles an arriving notification in this order: build it, load session and settings,
        /// start the Received status update without awaiting it, and run the received mapping,
        /// which publishes events and analytics at once. Only then does it decide whether to alert
        /// or navigate. The status task is awaited on both normal exits, so its failure reaches the
        /// catch like any other error.
        /// </summary>
        public async Task HandleReceivedNotification(IDictionary<string, object> pushData)
        {
            try
            {
                var notification = _pushNotificationFactory.Create(pushData);

                UserSession currentSession = await _sessionManager.GetCurrentSession();
                UserSettings userSettings = await _userSettingsManager.GetSettings();
                // A role of None becomes null. A null role makes NAT-VRF and DRV-VERF leave the
                // route empty and makes the confirm path below return without navigating.
                var userRole = userSettings.UserRole != UserRole.None && userSettings.UserRole != UserRole.None ? userSettings.UserRole : null as UserRole?;

                // Started before the mapping and the dialogs, so the status request runs while the
                // user reads the alert.
                var updateReceivedNotificationTask = UpdateReceivedNotification(notification);
                PushNotificationAction pushNotificationAction = ReceivedPushNotificationLogicHandler(notification, userRole, currentSession, userSettings);

                // Nothing is shown while there is no main page or when the payload's Alert flag is
                // false. The mapping's events and analytics have already been sent either way.
                if (_applicationProvider.MainPage != null && pushNotificationAction.HasAlert)
                {
                    // No route means a one-button informational alert with the mapped label, for
                    // example Dismiss for unlisted types.
                    if (string.IsNullOrWhiteSpace(pushNotificationAction.Route))
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => _pageDialogService.DisplayAlertAsync(notification.Title, notification.Body, pushNotificationAction.AlertConfirmButtonName));
                    }
                    else
                    {
                        // With a route, the alert has two buttons: the mapped label as accept and
                        // Dismiss as cancel. The returned bool is true only when accept is
                        // pressed.
                        var shouldNavigate = await MainThread.InvokeOnMainThreadAsync<bool>(() => _pageDialogService.DisplayAlertAsync(notification.Title, notification.Body, pushNotificationAction.AlertConfirmButtonName, AppResource.dismiss));

                        if (shouldNavigate)
                        {
                            // A null role, or a role switch published by CheckSwitchRole, ends the
                            // call here without navigating. Users without a role therefore never
                            // navigate from a received alert. The pending status task is awaited
                            // before returning.
                            var switchedRoleTempAtLeast = userRole is null || CheckSwitchRole(notification.Type, userRole.Value);
                            if (switchedRoleTempAtLeast)
                            {
                                await updateReceivedNotificationTask;
                                return;
                            }

                            // The two home routes are navigated absolutely under /NavigationPage/,
                            // which in Prism replaces the whole navigation stack. Every other
                            // route is pushed relative to the current page.
                            if (pushNotificationAction.Route.Equals("Dalberex_DriverHome")
                                || pushNotificationAction.Route.Equals("Dalberex_CarOwnerHome"))
                            {
                                await MainThread.InvokeOnMainThreadAsync(() => _navigationService.NavigateAsync($"/NavigationPage/{pushNotificationAction.Route}", pushNotificationAction.NavigationParameter));
                            }
                            else
                            {
                                await MainThread.InvokeOnMainThreadAsync(() => _navigationService.NavigateAsync($"{pushNotificationAction.Route}", pushNotificationAction.NavigationParameter));
                            }
                        }
                    }
                }

                // Reached on every path that did not return early, including when no alert was
                // shown or the user dismissed it.
                await updateReceivedNotificationTask;
            }
            catch (Exception ex)
            {
                _exceptionHandler.Handle(ex);
            }
        }

        /// <summary>
        /// Handles a notification the user tapped. Unlike the received path, it loads no session,
        /// publishes no events, sends no analytics, and navigates to the route without a
        /// confirmation dialog. The HasAlert flag is not consulted here.
        /// </summary>
        public async Task HandleTappedNotification(IDictionary<string, object> pushData)
        {
            try
            {
                var notification = _pushNotificationFactory.Create(pushData);

                var userSettings = await _userSettingsManager.GetSettings();
                // A role of None becomes null. This both skips the status report and blocks
                // navigation below.
                var userRole = userSettings.UserRole != UserRole.None && userSettings.UserRole != UserRole.None ? userSettings.UserRole : null as UserRole?;

                // The Tapped status is reported only when the user has a role. Otherwise an
                // already completed task stands in, so the awaits below need no special case.
                var updateTappedNotificationsTask = userRole is null ? Task.CompletedTask : UpdateTappedNotification(notification);
                PushNotificationAction pushNotificationAction = TappedPushNotificationLogicHandler(notification, userRole);

                // Without a main page, nothing is shown or navigated, but the status update is
                // still awaited below.
                if (_applicationProvider.MainPage != null)
                {
                    if (string.IsNullOrWhiteSpace(pushNotificationAction.Route))
                    {
                        // No route: show the notification text with a single Dismiss button,
                        // ignoring the mapped label.
                        await MainThread.InvokeOnMainThreadAsync(() => _pageDialogService.DisplayAlertAsync(notification.Title, notification.Body, AppResource.dismiss));
                    }
                    else
                    {
                        // Same role check as the received path. A null role or a published role
                        // switch ends the call without navigating.
                        var switchedRole = userRole is null || CheckSwitchRole(notification.Type, userRole.Value);
                        if (switchedRole)
                        {
                            await updateTappedNotificationsTask;
                            return;
                        }

                        // As on the received path, home routes reset the stack under
                        // /NavigationPage/ and all others are pushed relative to the current page.
                        if (pushNotificationAction.Route.Equals("Dalberex_DriverHome")
                            || pushNotificationAction.Route.Equals("Dalberex_CarOwnerHome"))
                        {
                            await MainThread.InvokeOnMainThreadAsync(() => _navigationService.NavigateAsync($"/NavigationPage/{pushNotificationAction.Route}", pushNotificationAction.NavigationParameter));
                        }
                        else
                        {
                            await MainThread.InvokeOnMainThreadAsync(() => _navigationService.NavigateAsync($"{pushNotificationAction.Route}", pushNotificationAction.NavigationParameter));
                        }
                    }
                }

                await updateTappedNotificationsTask;
            }
            catch (Exception ex)
            {
                _exceptionHandler.Handle(ex);
            }
        }

        /// <summary>
        /// Reports the Tapped status for the notification's code, the same status a tap reports.
        /// Nothing is mapped, shown or navigated, and no role or session is checked. Errors from
        /// the factory or the status call go to the exception handler.
        /// </summary>
        public async Task HandleDeletedNotification(IDictionary<string, object> pushData)
        {
            try
            {
                var notification = _pushNotificationFactory.Create(pushData);

                await UpdateTappedNotification(notification);
            }
            catch (Exception ex)
            {
                _exceptionHandler.Handle(ex);
            }
        }
    }
}
