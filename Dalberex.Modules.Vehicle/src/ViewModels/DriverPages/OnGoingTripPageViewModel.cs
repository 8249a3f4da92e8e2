namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using System.Reactive;
    using Dalberex.Common.Enums;
    using Dalberex.Common.Managers.Abstractions.Interfaces;
    using Dalberex.Common.Models.Booking;
    using Dalberex.Common.Models.Payment;
    using Dalberex.Common.Models.Profile;
    using Dalberex.Common.Services.Abstractions.Interfaces;
    using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
    using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
    using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
    using Dalberex.Modules.Vehicle.Services.Booking;
    using Dalberex.Modules.Vehicle.Services.Payment;
    using Dalberex.Modules.Vehicle.Services.Trips;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Core.FE.XAM.Utilities.Abstractions.Interfaces;
    using Core.FE.XAM.ViewModels.Reactive;
    using Prism.Services;
    using Prism.Services.Dialogs;
    using Vehicle.Services.Vehicle;
    using Xamarin.Essentials;
    using Dalberex.Modules.Vehicle.ViewModels.Observables;
    using Dalberex.Modules.Vehicle.Models.Trips;
    using ReactiveUI.XamForms;

    /// <summary>
    /// OnGoingTripPageViewModel Methods.
    /// </summary>
    public sealed partial class OnGoingTripPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Readonly, so it can only be assigned during construction, and every pipeline and command
        /// on this page shares the same handler for the page's whole life.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;
        /// <summary>
        /// Prism's page dialog service shows platform alerts and action sheets. It is separate from
        /// the dialog service below, which opens dialogs registered by name.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Prism's dialog service opens custom dialog views registered with the container. Keep
        /// both services, since the two APIs do not overlap.
        /// </summary>
        private readonly IDialogService _dialogService;
        private readonly IConfigurationsManager _configurationsManager;
        /// <summary>
        /// The payment, trip, booking and vehicle services below are readonly too. Replacing one
        /// means replacing the instance that is passed in at construction, not reassigning the
        /// field later.
        /// </summary>
        private readonly ICreditCardService _creditCardService;
        private readonly IPaymentService _paymentService;
        private readonly ITripService _tripService;
        private readonly IBookingService _bookingService;
        private readonly IVehicleService _vehicleService;

        /// <summary>
        /// Gets a value indicating whether this instance is RTL.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is RTL; otherwise, <c>false</c>.
        /// </value>
        public bool IsRtl => CultureManager.CurrentCulture.TextInfo.IsRightToLeft;

        /// <summary>
        /// Gets or sets the currency.
        /// </summary>
        [Reactive]
        public string Currency { get; set; }

        /// <summary>
        /// Gets or sets the Trip.
        /// </summary>
        [Reactive]
        public TripsDriver Trip { get; set; }

        /// <summary>
        /// Gets the Trip Details.
        /// </summary>
        [Reactive]
        public DriverTripDetails TripDetails { get; private set; }

        /// <summary>
        /// Gets the Browse Vehicle Details.
        /// </summary>
        [Reactive]
        public BrowseVehicleDetails VehicleDetails { get; private set; }

        /// <summary>
        /// Gets the Browse Vehicle Detail.
        /// </summary>
        [ObservableAsProperty]
        public BrowseVehicleDetail VehicleDetailsModel { get; }

        /// <summary>
        /// Gets the Owner Data.
        /// </summary>
        [Reactive]
        public OwnerProfile OwnerData { get; private set; }

        /// <summary>
        /// Gets the Booking Details.
        /// </summary>
        [Reactive]
        public NormalBookingDriver BookingDetails { get; private set; }

        /// <summary>
        /// Gets the Booking Details model.
        /// </summary>
        [ObservableAsProperty]
        public BookingDriver BookingDetailsModel { get; }

        /// <summary>
        /// Gets the Extension Booking Details.
        /// </summary>
        [ObservableAsProperty]
        public NormalBookingDriver ExtensionBookingDetails { get; }

        /// <summary>
        /// Gets the Extension Booking Details model.
        /// </summary>
        [ObservableAsProperty]
        public BookingDriver ExtensionBookingDetailsModel { get; }

        /// <summary>
        /// Gets the Invoice Details.
        /// </summary>
        [Reactive]
        public TransactionInvoices InvoiceDetails { get; private set; }

        /// <summary>
        /// Gets the Extended Invoice Details.
        /// </summary>
        [Reactive]
        public TransactionInvoices ExtendedInvoiceDetails { get; private set; }

        /// <summary>
        /// Gets the Booking date From.
        /// </summary>
        [ObservableAsProperty]
        public DateTime? OriginalBookingFrom { get; }

        /// <summary>
        /// Gets the Booking date To.
        /// </summary>
        [ObservableAsProperty]
        public DateTime? OriginalBookingTo { get; }

        /// <summary>
        /// Gets the Extension date From.
        /// </summary>
        [ObservableAsProperty]
        public DateTime? ExtensionFrom { get; }

        /// <summary>
        /// Gets the Extension date To.
        /// </summary>
        [ObservableAsProperty]
        public DateTime? ExtensionTo { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is extended.
        /// </summary>
        [ObservableAsProperty]
        public bool IsExtended { get; }

        /// <summary>
        /// Gets the trip extension status.
        /// </summary>
        [ObservableAsProperty]
        public TripExtensionStatus TripExtensionStatus { get; }

        /// <summary>
        /// Gets the pick up date.
        /// </summary>
        [ObservableAsProperty]
        public string PickUpDate { get; }

        /// <summary>
        /// Gets the drop off date.
        /// </summary>
        [ObservableAsProperty]
        public string DropOffDate { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is standard insurance.
        /// </summary>
        [ObservableAsProperty]
        public bool IsStandardInsurance { get; }

        /// <summary>
        /// Gets the pickup location.
        /// </summary>
        [ObservableAsProperty]
        public DeliveryLocation PickupLocation { get; }

        /// <summary>
        /// Gets the pickup address text.
        /// </summary>
        [ObservableAsProperty]
        public string PickupAddressText { get; }

        /// <summary>
        /// Gets the pickup location coordinates.
        /// </summary>
        [ObservableAsProperty]
        public Xamarin.Essentials.Location PickupLocationCoordinates { get; }

        /// <summary>
        /// Gets the drop off location.
        /// </summary>
        [ObservableAsProperty]
        public DeliveryLocation DropOffLocation { get; }

        /// <summary>
        /// Gets the drop off address text.
        /// </summary>
        [ObservableAsProperty]
        public string DropOffAddressText { get; }

        /// <summary>
        /// Gets the drop off location coordinates.
        /// </summary>
        [ObservableAsProperty]
        public Xamarin.Essentials.Location DropOffLocationCoordinates { get; }

        /// <summary>
        /// Gets a value indicating whether delivery is available.
        /// </summary>
        [ObservableAsProperty]
        public bool IsDeliveryAvailable { get; }

        /// <summary>
        /// Gets Trip Inspections at start.
        /// </summary>
        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> TripInspectionsAtStart { get; }

        /// <summary>
        /// Gets Trip Exterior Inspections.
        /// </summary>
        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> ExteriorTripInspections { get; }

        /// <summary>
        /// Gets Interior Trip Inspections.
        /// </summary>
        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> InteriorTripInspections { get; }

        /// <summary>
        /// Gets the FuelLevel At Start.
        /// </summary>
        [ObservableAsProperty]
        public string FuelLevelAtStart { get; }

        /// <summary>
        /// Gets the owner contact.
        /// </summary>
        [ObservableAsProperty]
        public string OwnerContact { get; }

        /// <summary>
        /// Gets the service center contact.
        /// </summary>
        [ObservableAsProperty]
        public string ServiceCenterContact { get; }

        /// <summary>
        /// Gets the address repair center.
        /// </summary>
        [ObservableAsProperty]
        public string AddressRepairCenter { get; }

        /// <summary>
        /// Gets the owner rate.
        /// </summary>
        [ObservableAsProperty]
        public float OwnerRate { get; }

        /// <summary>
        /// Gets the odometer.
        /// </summary>
        [ObservableAsProperty]
        public string Odometer { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [show payment area].
        /// </summary>
        [Reactive]
        public bool ShowPaymentArea { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show inspection area].
        /// </summary>
        [Reactive]
        public bool ShowInspectionArea { get; set; }

        /// <summary>
        /// Gets the trip status information.
        /// </summary>
        [ObservableAsProperty]
        public (OngoingTripTimeStatus tripStatus,
            TimeSpan remainingTripDuration,
            TimeSpan overallTripDuration,
            TimeSpan? tripDurationBeforeStart)? TripStatusInfo { get; }

        /// <summary>
        /// Gets the ongoing trip time status.
        /// </summary>
        [ObservableAsProperty]
        public OngoingTripTimeStatus OngoingTripTimeStatus { get; }

        /// <summary>
        /// Gets the remaining trip duration.
        /// </summary>
        [ObservableAsProperty]
        public TimeSpan RemainingTripDuration { get; }

        /// <summary>
        /// Gets the total trip duration.
        /// </summary>
        [ObservableAsProperty]
        public TimeSpan TotalTripDuration { get; }

        /// <summary>
        /// Gets the late duration.
        /// </summary>
        [ObservableAsProperty]
        public TimeSpan? LateDuration { get; }

        /// <summary>
        /// Gets Invoice Lines.
        /// </summary>
        [ObservableAsProperty]
        public List<InvoiceDetails> InvoiceLines { get; }

        /// <summary>
        /// Gets Trip Extension Text.
        /// </summary>
        [ObservableAsProperty]
        public string TripExtensionText { get; }

        /// <summary>
        /// Gets Total trip duration in days.
        /// </summary>
        [ObservableAsProperty]
        public double TotalTripDurationInDays { get; }

        /// <summary>
        /// Gets Remaining Duration Text.
        /// </summary>
        [ObservableAsProperty]
        public string RemainingDurationText { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is extending unavailable.
        /// </summary>
        [ObservableAsProperty]
        public bool IsExtendingUnavailable { get; }

        /// <summary>
        /// Gets Extra Duration Text.
        /// </summary>
        [ObservableAsProperty]
        public string ExtraDurationText { get; }

        /// <summary>
        /// Gets Last Extra Text.
        /// </summary>
        [ObservableAsProperty]
        public string LastExtraText { get; }

        /// <summary>
        /// Gets Remaining Text.
        /// </summary>
        [ObservableAsProperty]
        public string RemainingText { get; }

        /// <summary>
        /// Gets Percentage.
        /// </summary>
        [ObservableAsProperty]
        public double Percentage { get; }

        /// <summary>
        /// Gets Remaining Days.
        /// </summary>
        [ObservableAsProperty]
        public double RemainingDays { get; }

        /// <summary>
        /// Gets Overall Duration Status.
        /// </summary>
        [ObservableAsProperty]
        public OverallOngoingTripTimeStatus OverallOngoingTripTimeStatus { get; }

        /// <summary>
        /// Gets the response duration.
        /// </summary>
        [ObservableAsProperty]
        public TimeSpan? ResponseDuration { get; }

        /// <summary>
        /// Gets the call owner command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CallOwnerCommand { get; }
    }
}
