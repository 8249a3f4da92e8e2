/*
 * Registers the vehicle feature's screens with the Prism container so the rest of the app can
 * reach them by string name. RegisterTypes pairs each page or popup view with its view model under
 * a navigation name, adds three dialogs for the dialog service, and adds two views for region
 * navigation. Most names are built at runtime from a literal prefix such as Vehicle_, Booking_,
 * Trip_, Accident_ or Rating_ followed by a key field's value. Others use a key field with no
 * prefix, and a few are fixed literals. None of these names resolve until Prism calls
 * RegisterTypes while loading the module.
 */
using Core.FE.XAM.Modules;
using Dalberex.Modules.Vehicle.View.Rating;
using Dalberex.Modules.Vehicle.ViewModels;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking.Popups;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Dalberex.Modules.Vehicle.ViewModels.Calendar;
using Dalberex.Modules.Vehicle.ViewModels.Calendar.Popups;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages.Dialogs;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter;
using Dalberex.Modules.Vehicle.ViewModels.Rating;
using Dalberex.Modules.Vehicle.ViewModels.Region;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Dalberex.Modules.Vehicle.Views;
using Dalberex.Modules.Vehicle.Views.AddVehicle;
using Dalberex.Modules.Vehicle.Views.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Views.Booking.DriverBooking.Popups;
using Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Views.BrowseVehicle;
using Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups;
using Dalberex.Modules.Vehicle.Views.Calender;
using Dalberex.Modules.Vehicle.Views.Calendar.Popups;
using Dalberex.Modules.Vehicle.Views.DriverPages;
using Dalberex.Modules.Vehicle.Views.DriverPages.Dialogs;
using Dalberex.Modules.Vehicle.Views.EditVehicle;
using Dalberex.Modules.Vehicle.Views.HelpCenter;
using Dalberex.Modules.Vehicle.Views.Rating;
using Dalberex.Modules.Vehicle.Views.Regions;
using Dalberex.Modules.Vehicle.Views.Trip.DriverTrip;
using Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip;
using Prism.Ioc;

namespace Dalberex.Modules.Vehicle
{
    /// <summary>
    /// Sealed, so these registrations cannot be extended by subclassing this module. Other members
    /// of BaseModule are inherited as they are.
    /// </summary>
    public sealed class VehicleModule : BaseModule
    {
        /// <summary>
        /// Each call only records a mapping from a name to a view type and its view model, and no
        /// page is built here. Instances are created later, when something navigates to the name.
        /// Names are matched as exact strings, so a caller must build the same prefix and field
        /// combination used below, or navigation will not resolve the page.
        /// </summary>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Both trip history screens use fixed literal names rather than key fields. The owner
            // and driver variants differ only by the Owner prefix in the string, so renaming
            // either literal means updating every caller that navigates by that string.
            containerRegistry.RegisterForNavigation<OwnerTripHistoryPage, OwnerTripHistoryPageViewModel>("OwnerTripHistoryScreenString");
            containerRegistry.RegisterForNavigation<DriverTripHistoryPage, DriverTripHistoryPageViewModel>("TripHistoryScreenString");

            // FavoriteVehiclesPage is registered twice, once under the key-field name and once
            // under the literal Vehicle_Favorites. Both names open the same view and view model
            // pair, and removing either entry breaks any caller that uses that name.
            containerRegistry.RegisterForNavigation<FavoriteVehiclesPage, FavoriteVehiclesPageViewModel>($"Vehicle_{C.FAVORITE_VEHICLES_KEY}");
            containerRegistry.RegisterForNavigation<FavoriteVehiclesPage, FavoriteVehiclesPageViewModel>("Vehicle_Favorites");

            // These two registrations, and KmsPackagesPage below, use bare literal names with no
            // module prefix, unlike most of the vehicle screens.
            containerRegistry.RegisterForNavigation<AddVehicleTutorial, AddVehicleTutorialViewModel>("AddVehicleTutorial");
            containerRegistry.RegisterForNavigation<ChooseCarLocation, ChooseCarLocationViewModel>("ChooseCarLocationScreen");

            containerRegistry.RegisterForNavigation<KmsPackagesPage, KmsPackagesPageViewModel>("KmsPackagesPage");

            // Interpolation puts the literal prefix directly in front of the field's value, so a
            // field holding Availability gives Booking_Availability. This screen uses the Booking_
            // prefix, not Vehicle_.
            containerRegistry.RegisterForNavigation<BookingAvailabilityPage, BookingAvailabilityPageViewModel>($"Booking_{C.BOOKING_AVAILABILITY_KEY}");

            containerRegistry.RegisterForNavigation<VehicleListPage, VehicleListPageViewModel>($"Vehicle_{C.VEHICLES_LIST_KEY}");

            containerRegistry.RegisterForNavigation<VehicleDetailsPage, VehicleDetailsPageViewModel>($"Vehicle_{C.VEHICLE_DETAILS_KEY}");

            containerRegistry.RegisterForNavigation<BrowseVehicleDetailsPage, BrowseVehicleDetailsPageViewModel>($"Vehicle_{C.BROWSE_VEHICLE_DETAILS_KEY}");

            containerRegistry.RegisterForNavigation<BrowseVehicleListPage, BrowsingVehiclesPageViewModel>($"Vehicle_{C.BROWSE_VEHICLE_LIST_KEY}");

            // Each add-vehicle screen is registered separately: info, expected revenue, images,
            // specs, insurance choice and information, license, verification and submission. The
            // order of these lines does not set the order of the flow, which depends on whichever
            // code navigates from one name to the next.
            containerRegistry.RegisterForNavigation<AddVehicleInfoPage, AddVehicleInfoPageViewModel>($"Vehicle_{C.ADD_VEHICLE_INFO_KEY}");
            containerRegistry.RegisterForNavigation<AddVehicleExpectedRevenuePage, AddVehicleExpectedRevenuePageViewModel>($"Vehicle_{C.ADD_VEHICLE_EXPECTED_REVENUE_KEY}");

            containerRegistry.RegisterForNavigation<AddVehicleImagesPage, AddVehicleImagesPageViewModel>($"Vehicle_{C.ADD_VEHICLE_IMAGES_KEY}");

            // The field here has no _KEY suffix, unlike its neighbors, but the name is still
            // composed the same way with the Vehicle_ prefix.
            containerRegistry.RegisterForNavigation<AddVehicleSpecsPage, AddVehicleSpecsPageViewModel>($"Vehicle_{C.ADD_VEHICLE_SPECS}");

            containerRegistry.RegisterForNavigation<InsurancePackageChoicePage, InsurancePackageChoicePageViewModel>($"Vehicle_{C.INSURANCE_PACKAGE_CHOICE_KEY}");
            containerRegistry.RegisterForNavigation<ElmeliaInsuranceInformationPage, ElmeliaInsuranceInformationPageViewModel>($"Vehicle_{C.ELMELIA_INSURANCE_INFORMATION_KEY}");

            containerRegistry.RegisterForNavigation<OwnInsuranceInformationPage, OwnInsuranceInformationPageViewModel>($"Vehicle_{C.OWN_INSURANCE_INFORMATION_KEY}");

            containerRegistry.RegisterForNavigation<AddVehicleLicensePage, AddVehicleLicensePageViewModel>($"Vehicle_{C.ADD_VEHICLE_LICENSE_KEY}");

            containerRegistry.RegisterForNavigation<AddVehicleCarVerifiedPage, AddVehicleCarVerifiedPageViewModel>($"Vehicle_{C.ADD_VEHICLE_CAR_VERIFIED_KEY}");

            containerRegistry.RegisterForNavigation<AddVehicleSubmissionSuccessfulPage, AddVehicleSubmissionSuccessfulPageViewModel>($"Vehicle_{C.ADD_VEHICLE_SUBMISSION_SUCCESSFUL_KEY}");

            // Availability, inspection, pricing and insurance screens for an owner's vehicle all
            // use the Vehicle_ prefix.
            containerRegistry.RegisterForNavigation<VehicleAvailabilityPage, VehicleAvailabilityPageViewModel>($"Vehicle_{C.VEHICLE_AVAILABILITY_KEY}");

            containerRegistry.RegisterForNavigation<AutoCareInspectionPage, AutoCareInspectionPageViewModel>($"Vehicle_{C.AUTO_CARE_INSPECTION_KEY}");

            containerRegistry.RegisterForNavigation<AutoCareSubmissionSuccessfulPage, AutoCareSubmissionSuccessfulPageViewModel>($"Vehicle_{C.AUTO_CARE_SUBMISSION_SUCCESSFUL_KEY}");

            containerRegistry.RegisterForNavigation<PricingPage, PricingPageViewModel>($"Vehicle_{C.PRICING_KEY}");

            containerRegistry.RegisterForNavigation<VehicleInsurancePage, VehicleInsurancePageViewModel>($"Vehicle_{C.VEHICLE_INSURANCE_KEY}");

            // Booking review, cart and booking details screens share the Booking_ prefix, so only
            // the key field value tells them apart.
            containerRegistry.RegisterForNavigation<BookingReviewPage, BookingReviewPageViewModel>($"Booking_{C.BOOKING_REVIEW_KEY}");

            containerRegistry.RegisterForNavigation<CartPage, CartPageViewModel>($"Booking_{C.CART_KEY}");
            containerRegistry.RegisterForNavigation<BookingDetailsPage, BookingDetailsPageViewModel>($"Booking_{C.BOOKING_DETAILS_KEY}");

            // Owner-side booking screens (details, rejection reason and acceptance confirmation)
            // also use Booking_, the same prefix as the driver-side screens above them.
            containerRegistry.RegisterForNavigation<OwnerBookingDetailsPage, OwnerBookingDetailsPageViewModel>($"Booking_{C.OWNER_BOOKING_DETAILS_KEY}");
            containerRegistry.RegisterForNavigation<RejectionReasonPage, RejectionReasonPageViewModel>($"Booking_{C.REJECTION_REASON_KEY}");
            containerRegistry.RegisterForNavigation<AcceptRequestSuccessfulPage, AcceptRequestSuccessfulPageViewModel>($"Booking_{C.ACCEPT_REQUEST_SUCCESSFUL_KEY}");

            // Trip screens mostly use Trip_. DriverTripPage on the next line is an exception: it
            // is registered under Vehicle_, so a caller navigating to it must use that prefix.
            containerRegistry.RegisterForNavigation<TripsPage, TripsPageViewModel>($"Trip_{C.TRIPS_KEY}");

            containerRegistry.RegisterForNavigation<DriverTripPage, DriverTripPageViewModel>($"Vehicle_{C.DRIVER_TRIP_KEY}");

            containerRegistry.RegisterForNavigation<OwnerTripDetailsPage, OwnerTripDetailsPageViewModel>($"Trip_{C.OWNER_TRIP_DETAILS_KEY}");
            #region Driver Specific
            // The Driver Specific region groups three driver trip screens. The region directive
            // only folds source in the editor and has no effect on what is registered.
            containerRegistry.RegisterForNavigation<TripDetailsPage, TripDetailsPageViewModel>($"Trip_{C.TRIP_DETAILS_KEY}");
            containerRegistry.RegisterForNavigation<DriverPickUpPage, DriverPickUpPageViewModel>($"Trip_{C.PICKUP_CAR_KEY}");
            containerRegistry.RegisterForNavigation<TripPickUpCarSuccessfulPage, TripPickUpCarSuccessfulPageViewModel>($"Trip_{C.PICK_UP_CAR_SUCCESSFUL_KEY}");
            #endregion
            containerRegistry.RegisterForNavigation<TripsConnectSupportPage, TripsConnectSupportPageViewModel>($"Trip_{C.CONNECT_SUPPORT_KEY}");
            containerRegistry.RegisterForNavigation<OwnerProfilePage, OwnerProfilePageViewModel>($"Vehicle_{C.OWNER_PROFILE_KEY}");

            containerRegistry.RegisterForNavigation<TripHelpPage, TripHelpPageViewModel>($"Trip_{C.TRIP_HELP_KEY}");

            containerRegistry.RegisterForNavigation<CarDropOffSuccessfulPage, CarDropOffSuccessfulPageViewModel>($"Trip_{C.CAR_DROP_OFF_SUCCESSFUL_KEY}");
            containerRegistry.RegisterForNavigation<TripPickupInstructionsPage, TripPickupInstructionsPageViewModel>($"Trip_{C.TRIP_PICK_UP_INSTRUCTIONS_KEY}");
            containerRegistry.RegisterForNavigation<TripPayoutPolicyPage, TripPayoutPolicyPageViewModel>($"Trip_{C.TRIP_PAYOUT_POLICY_KEY}");
            // OwnerStartTripPage is registered under two names: its key field and the literal
            // Trip_OwnerViewInspection. Both entries create the same page and view model types, so
            // the registration itself gives the two names identical behavior.
            containerRegistry.RegisterForNavigation<OwnerStartTripPage, OwnerStartTripPageViewModel>($"Trip_{C.OWNER_START_TRIP_KEY}");
            containerRegistry.RegisterForNavigation<OwnerStartTripPage, OwnerStartTripPageViewModel>("Trip_OwnerViewInspection");
            containerRegistry.RegisterForNavigation<DriverTripEndedSuccessfullyPage, DriverTripEndedSuccessfullyPageViewModel>($"Trip_{C.DRIVER_TRIP_ENDED_SUCCESSFULLY}");
            containerRegistry.RegisterForNavigation<OwnerTripStartedSuccessfullyPage, OwnerTripStartedSuccessfullyPageViewModel>($"Trip_{C.OWNER_TRIP_STARTED_SUCCESSFULLY}");
            // Although it sits among trip registrations, AlredorAndCarLicensePage uses the
            // Vehicle_ prefix rather than Trip_.
            containerRegistry.RegisterForNavigation<AlredorAndCarLicensePage, AlredorAndCarLicensePageViewModel>($"Vehicle_{C.ALREDOR_AND_CAR_LICENSE_PAGE_KEY}");
            containerRegistry.RegisterForNavigation<OwnerEndTripPage, OwnerEndTripPageViewModel>($"Trip_{C.OWNER_END_TRIP}");
            containerRegistry.RegisterForNavigation<CarPickupPage, CarPickupPageViewModel>($"Trip_{C.CAR_PICKUP_KEY}");

            // Both accident reporting screens (the driver's report page and the repair center
            // page) use the Accident_ prefix.
            containerRegistry.RegisterForNavigation<DriverReportAccidentPage, DriverReportAccidentPageViewModel>($"Accident_{C.DRIVER_REPORT_CAR_ACCIDENT_KEY}");
            containerRegistry.RegisterForNavigation<DriverReportAccidentCarRepairCenter, DriverReportAccidentCarRepairCenterViewModel>($"Accident_{C.REPAIR_CENTERS_KEY}");

            containerRegistry.RegisterForNavigation<DriverViewSelfPage, DriverViewSelfPageViewModel>($"Vehicle_{C.DRIVER_VIEW_SELF}");
            // The view type is namespace-qualified so that the RentersInfoPage from
            // Views.BrowseVehicle is the one registered, whatever other namespaces are imported
            // above.
            containerRegistry.RegisterForNavigation<Views.BrowseVehicle.RentersInfoPage, RentersInfoPageViewModel>($"Vehicle_{C.RENTERS_INFORMATION_KEY}");

            // These three instruction pages are registered under the key field alone, with no
            // prefix, so callers pass the field's value unchanged.
            containerRegistry.RegisterForNavigation<DropOffInstructionsPage, DropOffInstructionsPageViewModel>(C.DROP_OFF_INSTRUCTIONS_PAGE_KEY);

            containerRegistry.RegisterForNavigation<PickupInstructionsPage, PickupInstructionsPageViewModel>(C.PICKUP_INSTRUCTIONS_PAGE_KEY);
            containerRegistry.RegisterForNavigation<DriverDropOffInstructionsPage, DriverDropOffInstructionsPageViewModel>(C.DRIVER_DROP_OFF_INSTRUCTIONS_KEY);

            containerRegistry.RegisterForNavigation<EditMyVehicleMenuPage, EditMyVehicleMenuPageViewModel>($"Vehicle_{C.EDIT_MY_VEHICLE_MENU_KEY}");

            containerRegistry.RegisterForNavigation<AlredorInspectionsPage, AlredorInspectionsPageViewModel>($"Vehicle_{C.ALREDOR_INSPECTIONS_KEY}");

            containerRegistry.RegisterForNavigation<RepairLocationsPage, RepairLocationsPageViewModel>($"Vehicle_{C.REPAIR_LOCATIONS_PAGE_KEY}");

            containerRegistry.RegisterForNavigation<BranchDetailsPage, BranchDetailsPageViewModel>($"Vehicle_{C.BRANCH_DETAILS_PAGE_KEY}");
            // The driver's accident report viewer is registered under Vehicle_, while the owner's
            // viewer on the next line uses Accident_. Callers must use the matching prefix for
            // each one.
            containerRegistry.RegisterForNavigation<DriverViewingAccidentReport, DriverViewingAccidentReportViewModel>($"Vehicle_{C.DRIVER_REVIEWING_REPORT_PAGE_KEY}");
            containerRegistry.RegisterForNavigation<OwnerViewingAccidentReport, OwnerViewingAccidentReportViewModel>($"Accident_{C.OWNER_VIEWING_REPORT_PAGE_KEY}");
            containerRegistry.RegisterForNavigation<DriverEndTripDetailsPage, DriverEndTripDetailsPageViewModel>($"Trip_{C.DRIVER_END_TRIP_DETAILS_KEY}");

            // The upcoming-trip screen uses its key field with no prefix. The policy, inspection
            // and contract screens that follow use Trip_.
            containerRegistry.RegisterForNavigation<OwnerUpcomingTripPage, OwnerUpcomingTripPageViewModel>(C.OWNER_UPCOMINGTRIP);
            containerRegistry.RegisterForNavigation<PayOutPolicyPage, PayOutPolicyPageViewModel>($"Trip_{C.PAYOUT_POLICY_KEY}");
            containerRegistry.RegisterForNavigation<CancellationPolicyPage, CancellationPolicyPageViewModel>($"Trip_{C.CANCELLATION_POLICY}");
            containerRegistry.RegisterForNavigation<PickUpInspectionPage, PickUpInspectionPageViewModel>($"Trip_{C.PICK_UP_INSPECTION}");
            containerRegistry.RegisterForNavigation<LegalContractsPage, LegalContractsPageViewModel>($"Trip_{C.LEGAL_CONTRACTS}");

            containerRegistry.RegisterForNavigation<ContactUsPage, ContactUsPageViewModel>($"Vehicle_{C.CONTACT_US_KEY}");
            // Rating screens do not share one prefix: DriverRateCarPage and RatingPage use
            // Rating_, while OwnerRateDriverPage uses Vehicle_.
            containerRegistry.RegisterForNavigation<DriverRateCarPage, DriverRateCarPageViewModel>($"Rating_{C.DRIVER_TRIP_RATE_CAR_PAGE_KEY}");
            containerRegistry.RegisterForNavigation<OwnerRateDriverPage, OwnerRateDriverPageViewModel>($"Vehicle_{C.OWNER_RATE_DRIVER_KEY}");
            containerRegistry.RegisterForNavigation<CarLocationPage, CarLocationPageViewModel>($"Vehicle_{C.CAR_LOCATION_KEY}");

            containerRegistry.RegisterForNavigation<RatingPage, RatingPageViewModel>($"Rating_{C.RATING_KEY}");

            // Help center, messaging, calendar availability and insurance policy screens all use
            // the Vehicle_ prefix.
            containerRegistry.RegisterForNavigation<HelpCenterCarSupportPage, HelpCenterCarSupportPageViewModel>($"Vehicle_{C.CAR_SUPPORT_KEY}");
            containerRegistry.RegisterForNavigation<HelpCenterTripSupportPage, HelpCenterTripSupportPageViewModel>($"Vehicle_{C.HELP_CENTER_TRIP_SUPPORT_KEY}");
            containerRegistry.RegisterForNavigation<MessageUsPage, MessageUsPageViewModel>($"Vehicle_{C.MESSAGE_US_KEY}");
            containerRegistry.RegisterForNavigation<OwnerCalendarAvailabilityPage, OwnerCalendarAvailabilityPageViewModel>($"Vehicle_{C.OWNER_CALENDAR_AVAILABILITY_KEY}");
            containerRegistry.RegisterForNavigation<AddInsurancePolicyPage, AddInsurancePolicyPageViewModel>($"Vehicle_{C.ADD_INSURANCE_POLICY_KEY}");

            containerRegistry.RegisterForNavigation<VehicleReviewsPage, VehicleReviewsPageViewModel>($"Vehicle_{C.VEHICLE_REVIEWS_KEY}");
            containerRegistry.RegisterForNavigation<CalendarPage, CalendarPageViewModel>($"Vehicle_{C.CALENDAR_PAGE_KEY}");
            // This popup, like every popup below, is registered with RegisterForNavigation just as
            // pages are. It is therefore opened by navigating to its name, not through the dialog
            // service used by the RegisterDialog entries.
            containerRegistry.RegisterForNavigation<TripTimePickerPopup, TripTimePickerPopupViewModel>($"Vehicle_{C.TRIP_TIME_PICKER_POPUP_KEY}");

            // The search locations and browse filters pages, and the ongoing trip page below, use
            // bare key fields with no prefix.
            containerRegistry.RegisterForNavigation<SearchLocationsPage, SearchLocationsPageViewModel>(C.SEARCH_LOCATIONS_PAGE);
            containerRegistry.RegisterForNavigation<BrowseFiltersPage, BrowseFiltersPageViewModel>(C.BROWSE_FILTERS_PAGE);

            containerRegistry.RegisterForNavigation<OnGoingTripPage, OnGoingTripPageViewModel>(C.ONGOING_TRIP_PAGE);


            // The picker popups for car type, model year, transmission, pricing options, makes,
            // models, cities, areas and pickup location all use bare key fields. The pickup
            // location popup's field is named PICK_CAR_LOCATION_POPUP, while its view is
            // PickupLocationPopup.
            containerRegistry.RegisterForNavigation<PickCarTypePopup, PickCarTypePopupViewModel>(C.PICK_CAR_TYPE_POPUP_PAGE);
            containerRegistry.RegisterForNavigation<PickModelYearPopUp, PickModelYearPopUpViewModel>(C.PICK_YEAR_POPUP);

            containerRegistry.RegisterForNavigation<PickTransmissionTypesPopUp, PickTransmissionTypesPopUpViewModel>(C.PICK_TRANSMISSION_TYPES_POPUP);

            containerRegistry.RegisterForNavigation<PickPricingOptionsPopUp, PickPricingOptionsPopUpViewModel>(C.PICK_PRICING_OPTIONS_POPUP);

            containerRegistry.RegisterForNavigation<PickCarMakesPopup, PickCarMakesPopupViewModel>(C.PICK_CAR_MAKES_POPUP);

            containerRegistry.RegisterForNavigation<PickCarModelsPopup, PickCarModelsPopupViewModel>(C.PICK_CAR_MODELS_POPUP);

            containerRegistry.RegisterForNavigation<PickCarCitiesPopup, PickCarCitiesPopupViewModel>(C.PICK_CAR_CITIES_POPUP);

            containerRegistry.RegisterForNavigation<PickCarAreasPopup, PickCarAreasPopupViewModel>(C.PICK_CAR_AREAS_POPUP);
            containerRegistry.RegisterForNavigation<PickupLocationPopup, PickupLocationPopupViewModel>(C.PICK_CAR_LOCATION_POPUP);

            // The sort popup uses the Vehicle_ prefix, unlike the pickers above. The two delivery
            // pages after it use bare key fields.
            containerRegistry.RegisterForNavigation<PickVehicleSortPopup, PickVehicleSortPopupViewModel>($"Vehicle_{C.PICK_VEHICLES_SORT_POPUP_KEY}");
            containerRegistry.RegisterForNavigation<ChooseDeliveryLocationsPage, ChooseDeliveryLocationsPageViewModel>(C.CHOOSE_DELIVERY_LOCATIONS_PAGE);
            containerRegistry.RegisterForNavigation<VehicleDeliveryPage, VehicleDeliveryPageViewModel>(C.VEHICLE_DELIVERY_PAGE);

            // The prompt, cannot-deliver and sign-up popups are all registered under the Vehicle_
            // prefix.
            containerRegistry.RegisterForNavigation<PromptPopup, PromptPopupViewModel>($"Vehicle_{C.PROMPT_POPUP_KEY}");
            containerRegistry.RegisterForNavigation<CannotDeliverToLocationPopup, CannotDeliverToLocationPopupViewModel>($"Vehicle_{C.CANNOT_DELIVER_TO_LOCATION_POPUP}");
            containerRegistry.RegisterForNavigation<SignupAsPopupPage, SignupAsPopupPageViewModel>($"Vehicle_{C.SIGNUP_AS_POPUP_PAGE_KEY}");

            containerRegistry.RegisterForNavigation<SearchLocationAndDatesPage, SearchLocationAndDatesPageViewModel>($"Vehicle_{C.SEARCH_LOCATION_AND_DATES_KEY}");

            // These entries use RegisterDialog, which makes them available to Prism's dialog
            // service by name rather than through page navigation. Their names come from fields
            // used without any prefix.
            containerRegistry.RegisterDialog<InvoiceGroupComponentDialog, InvoiceGroupComponentDialogViewModel>(C.InvoiceGroupComponentDialog);
            containerRegistry.RegisterDialog<FeaturesAndAccessoriesDialog, FeaturesAndAccessoriesDialogViewModel>(C.AddVehicleFeaturesAndAccessoriesDialog);
            containerRegistry.RegisterDialog<MapDialog, MapDialogViewModel>(C.MapDialog);

            // Region navigation registrations let these two views be loaded into a named region of
            // a hosting view. The names are the fixed literals Vehicle_SetLocationRegion and
            // Vehicle_SetDatesRegion.
            containerRegistry.RegisterForRegionNavigation<SetLocationRegion, SetLocationRegionViewModel>("Vehicle_SetLocationRegion");
            containerRegistry.RegisterForRegionNavigation<SetDatesRegion, SetDatesRegionViewModel>("Vehicle_SetDatesRegion");
        }

        /// <summary>
        /// Defaults to Vehicle and is publicly settable. The registrations above hard-code the
        /// Vehicle_ prefix rather than reading this property, so changing it does not change any
        /// navigation name.
        /// </summary>
        public static string ModuleName { get; set; } = "Vehicle";
    }
}
