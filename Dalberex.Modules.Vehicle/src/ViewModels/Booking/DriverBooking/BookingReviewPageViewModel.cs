/*
 * Reactive view model for the last step before booking or extending a car. It shows dates,
 * delivery locations, kilometre package, payment method and an expected invoice. InitializeAsync
 * reads the vehicle, the dates and any booking being modified, then loads the invoice.
 * OnNavigatedTo takes the choices returned from the delivery, package and payment pages on back
 * navigation and reloads the invoice. Submitting either extends the booking being modified or
 * books a new car, then goes home on success or shows the service message.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    public sealed class BookingReviewPageViewModel : ReactivePageViewModel
    {
        private readonly IBookingService _bookingService;
        private readonly IPaymentService _paymentService;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// When set, submission extends this booking instead of creating one, and invoice requests
        /// are flagged as modifications.
        /// </summary>
        private string _extendedBookingCode;

        public BookingReviewPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler,
            IBookingService bookingService, IPaymentService paymentService, IPageDialogService pageDialogService)
            : base(navigationService, cultureManager)
        {
            _bookingService = bookingService;
            _paymentService = paymentService;
            _pageDialogService = pageDialogService;
            // Errors from every command flow into Exceptions and on to the injected handler, and
            // the subscription is disposed with Disposal.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // The lambdas read the current location when the command runs, so each tap passes
            // whatever location is selected at that moment.
            ChangePickUpLocationCommand = ReactiveHelpers.CreateCommandFromTask(() => OpenDeliveryLocationAsync(CarDeliveryType.Pickup, PickupDeliveryLocation), NoCommandsIsExecuting, Exceptions);
            ChangeDropOffLocationCommand = ReactiveHelpers.CreateCommandFromTask(() => OpenDeliveryLocationAsync(CarDeliveryType.DropOff, DropOffDeliveryLocation), NoCommandsIsExecuting, Exceptions);
            OpenKmPackagesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenKmPackagesCommand, NoCommandsIsExecuting, Exceptions);
            // Passes the current payment method and card code so the payment page starts from
            // them.
            ChangePaymentMethodCommand = ReactiveHelpers.CreateCommandFromTask(
                () => NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods", new NavigationParameters { { "PaymentMethod", PaymentMethod }, { "CreditCardCode", CreditCardCode } }),
                NoCommandsIsExecuting, Exceptions);
            GoToAddPromoCommand = ReactiveHelpers.CreateCommandFromTask(() => NavigationService.NavigateAsync("Payment_AddPromoCode"), NoCommandsIsExecuting, Exceptions);
            BookingSubmissionSuccessfulCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteBookCommand, NoCommandsIsExecuting, Exceptions);

            // Every command shares the NoCommandsIsExecuting gate, and their IsExecuting streams
            // are handed to the base class for busy state and non-parallel registration.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(ChangePickUpLocationCommand.IsExecuting, ChangeDropOffLocationCommand.IsExecuting, OpenKmPackagesCommand.IsExecuting,
                ChangePaymentMethodCommand.IsExecuting, GoToAddPromoCommand.IsExecuting, BookingSubmissionSuccessfulCommand.IsExecuting);
        }

        [Reactive] public BrowseVehicleDetails VehicleDetails { get; private set; }

        [Reactive] public DateTime StartDate { get; private set; }

        [Reactive] public DateTime EndDate { get; private set; }

        [Reactive] public KmPackage SelectedKmPackage { get; set; }

        [Reactive] public bool IsExtraKmPackageSelected { get; set; }

        [Reactive] public bool IsOpenKmPackagesCommandAlreadyClicked { get; set; }

        [Reactive] public DeliveryLocation PickupDeliveryLocation { get; private set; }

        [Reactive] public DeliveryLocation DropOffDeliveryLocation { get; private set; }

        [Reactive] public double PickupPrice { get; private set; }

        [Reactive] public double DropOffPrice { get; private set; }

        /// <summary>
        /// Cash stays the method until the payment page returns another on back navigation.
        /// </summary>
        [Reactive] public PaymentMethods PaymentMethod { get; private set; } = PaymentMethods.Cash;

        [Reactive] public string CreditCardCode { get; private set; }

        [Reactive] public string CurrentPaymentText { get; private set; }

        [Reactive] public string CautionText { get; private set; }

        [Reactive] public string InvoiceTitleValue { get; private set; }

        [Reactive] public ExpectedBookingInvoice ExpectedBookingInvoices { get; private set; }

        public ReactiveCommand<Unit, Unit> ChangePickUpLocationCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangeDropOffLocationCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenKmPackagesCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangePaymentMethodCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToAddPromoCommand { get; }

        public ReactiveCommand<Unit, Unit> BookingSubmissionSuccessfulCommand { get; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Without VehicleDetails nothing is set and no invoice is loaded.
            if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetails))
            {
                VehicleDetails = vehicleDetails;
                StartDate = parameters.GetValue<DateTime>("StartDate");
                EndDate = parameters.GetValue<DateTime>("EndDate");
                // A booking to modify takes precedence over a trip to modify. The as casts turn a
                // value of another type into null.
                _extendedBookingCode = (parameters.GetValue<object>("BookingToBeModified") as BaseNormalBooking)?.BookingCode
                    ?? (parameters.GetValue<object>("TripToBeModified") as DriverTripDetails)?.BookingCode;
                CurrentPaymentText = PaymentMethod.ToString();
                await RefreshInvoiceAsync();
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only back navigation carries results from the pages this one opens; every other mode
            // returns at once.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                return;
            }

            if (parameters.TryGetValue("SelectedPackage", out KmPackage package))
            {
                SelectedKmPackage = package;
            }

            if (parameters.TryGetValue("DeliveryLocation", out DeliveryLocation location))
            {
                // LocationType comes back as an int and is cast to the enum. Both sets pickup and
                // drop-off to the same location and price.
                var type = (CarDeliveryType)parameters.GetValue<int>("LocationType");
                if (type == CarDeliveryType.Pickup || type == CarDeliveryType.Both)
                {
                    PickupDeliveryLocation = location;
                    PickupPrice = location.DeliveryPrice;
                }

                if (type == CarDeliveryType.DropOff || type == CarDeliveryType.Both)
                {
                    DropOffDeliveryLocation = location;
                    DropOffPrice = location.DeliveryPrice;
                }
            }

            if (parameters.TryGetValue("PaymentMethod", out PaymentMethods paymentMethod))
            {
                PaymentMethod = paymentMethod;
                // The card code is read alongside the method, so switching methods replaces it
                // even when none was passed.
                CreditCardCode = parameters.GetValue<string>("CreditCardCode");
                CurrentPaymentText = PaymentMethod.ToString();
            }

            // The invoice is reloaded on every back navigation, whether or not anything changed.
            await RefreshInvoiceAsync();
        }

        private async Task RefreshInvoiceAsync()
        {
            if (VehicleDetails is null)
            {
                return;
            }

            // Duration is in whole days rounded up, with a minimum of 1. A start at 10:00 and an
            // end two days later at 12:00 gives about 2.08 days, so 3. An end at or before the
            // start gives 1.
            var duration = Math.Max(1, (int)Math.Ceiling((EndDate - StartDate).TotalDays));
            // The delivery distances are null when no location is chosen. The last argument marks
            // the request as a modification of an existing booking.
            var response = await _paymentService.GetExpectedBookingInvoiceDetails(VehicleDetails.VehicleCode, duration, StartDate.TimeOfDay,
                PickupDeliveryLocation?.Distance, DropOffDeliveryLocation?.Distance,
                new DateTimeHandler(StartDate, DateFormat.RFC_3501).Value, new DateTimeHandler(EndDate, DateFormat.RFC_3501).Value, SelectedKmPackage, _extendedBookingCode != null);
            ExpectedBookingInvoices = response?.Data;
            // The country comes from shared state. A missing country or invoice formats that
            // placeholder as empty text.
            InvoiceTitleValue = string.Format(AppResource.currencyPerDay, (Singleton<StateManager>.Instance.GetItem("Country") as Country)?.CurrencyName, ExpectedBookingInvoices?.TotalPerDay);
        }

        private Task OpenDeliveryLocationAsync(CarDeliveryType type, DeliveryLocation current) =>
            NavigationService.NavigateAsync(C.CHOOSE_DELIVERY_LOCATIONS_PAGE, new NavigationParameters
            {
                { "LocationType", (int)type },
                { "VehicleCode", VehicleDetails?.VehicleCode },
                { "SelectedLocation", current }
            });

        private Task ExecuteOpenKmPackagesCommand()
        {
            // The flag is set before navigating, so it stays true even if the navigation fails.
            IsOpenKmPackagesCommandAlreadyClicked = true;
            return NavigationService.NavigateAsync("KmsPackagesPage", new NavigationParameters
            {
                { "VehicleCode", VehicleDetails?.VehicleCode },
                { "BookFrom", (DateTime?)StartDate },
                { "BookTo", (DateTime?)EndDate },
                { "SelectedPackage", SelectedKmPackage }
            });
        }

        private async Task ExecuteBookCommand()
        {
            // An extension sends only the booking code, the new end date and the package; location
            // and payment choices are not sent.
            if (_extendedBookingCode != null)
            {
                var extension = await _bookingService.ExtendBooking(new ExtendBookCommand
                {
                    BookingCode = _extendedBookingCode,
                    BookTo = new DateTimeHandler(EndDate, DateFormat.RFC_3501).Value,
                    KmPackageId = SelectedKmPackage?.PackageId
                });
                await ShowResultAsync(extension?.SuccessCode, extension?.Message);
                return;
            }

            var response = await _bookingService.BookCar(new BookCommand
            {
                VehicleCode = VehicleDetails.VehicleCode,
                BookFrom = new DateTimeHandler(StartDate, DateFormat.RFC_3501).Value,
                BookTo = new DateTimeHandler(EndDate, DateFormat.RFC_3501).Value,
                KmPackageId = SelectedKmPackage?.PackageId,
                PickupDeliveryLocation = PickupDeliveryLocation,
                DropOffDeliveryLocation = DropOffDeliveryLocation,
                PaymentMethod = PaymentMethod,
                CardCode = CreditCardCode
            });

            await ShowResultAsync(response?.SuccessCode, response?.Message);
        }

        private async Task ShowResultAsync(int? successCode, string message)
        {
            // Success code 0 resets the stack to driver home with the tab named from
            // C.DRIVER_TRIP_KEY. Any other code shows the service message, and a null code,
            // meaning no response, does nothing.
            if (successCode == 0)
            {
                await NavigationService.NavigateAsync($"/NavigationPage/Dalberex_DriverHome?selectedTab=Vehicle_{C.DRIVER_TRIP_KEY}");
            }
            else if (successCode != null)
            {
                await _pageDialogService.DisplayAlertAsync(null, message, Core.FE.XAM.Resources.AppResource.ok);
            }
        }
    }
}
