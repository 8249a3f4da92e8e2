/*
 * Shows the invoice outcome of an owner's finished trip. OnNavigation takes the trip from
 * navigation parameters and fetches the booking's invoices through PaymentService. From them it
 * derives the display flags ShowMsg, ShowFawry and ShowRental, the invoice list, the currency and
 * a formatted total. OnNavigationFromPush is the entry point from a push payload: it loads the
 * trip by its code through TripService and stores it in StateManager under "OwnerTripDetails". It
 * then reruns OnNavigation with that trip and FromNotification set to true, or shows an alert and
 * goes back when no trip comes back.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Events;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class CarDropOffSuccessfulPageViewModel : PageViewModel
    {
        public readonly IVehicleService IVehicleService;
        internal readonly IPopUpService PopUpService;
        public readonly ITripService TripService;
        public readonly IPaymentService PaymentService;
        private string _total;
        private List<InvoiceDetails> _invoiceLines;
        public bool IsFromNotification { get; set; }
        private TransactionInvoices _invoiceDetails;
        private string _currency;
        private bool _credit;
        /// <summary>
        /// Three-state flag: null until OnNavigation sets it, true when an invoice awaits
        /// authorization, and false in the several-invoices-with-one-pending case chosen below.
        /// </summary>
        private bool? _showMsg;
        public OwnerTripDetails TripOwners { get; set; }
        /// <summary>
        /// OnNavigation only ever sets this to false, never back to true, so once a rental line
        /// hides it, it stays hidden for the rest of this instance's life.
        /// </summary>
        private bool _showRental = true;
        private bool _showFawry;
        private DriverProfile _driverProfile;
        private string _username;

        public CarDropOffSuccessfulPageViewModel(IPopUpService popUpService, IVehicleService vehicleService, IPaymentService paymentService,
            ITripService tripService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService,
            pageDialogService)
        {
            PopUpService = popUpService;
            TripService = tripService;
            PaymentService = paymentService;
            IVehicleService = vehicleService;
        }

        public bool Credit
        {
            get => _credit;
            set => SetProperty(ref _credit, value);
        }

        public bool ShowRental
        {
            get => _showRental;
            set => SetProperty(ref _showRental, value);
        }

        public bool ShowFawry
        {
            get => _showFawry;
            set => SetProperty(ref _showFawry, value);
        }

        public bool? ShowMsg
        {
            get => _showMsg;
            set => SetProperty(ref _showMsg, value);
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

        public string Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        public DriverProfile DriverProfile
        {
            get => _driverProfile;
            set => SetProperty(ref _driverProfile, value);
        }

        /// <summary>
        /// Each read of this property builds a new handler and command around the current view
        /// model; the other command properties below behave the same way.
        /// </summary>
        public DelegateCommand RateDriverCommand => new RateDriverCommandHandler(this).Subscribe();

        /// <summary>
        /// The command parameter becomes the body of an alert with no title and a single OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new(async description =>
            await PageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok));

        public DelegateCommand contactSupportPageCommand => new NavigationCommandHandler(NavigationService)
            .OpenPage("Trip_ConnectSupport");

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            // FromNotification is only overwritten when the key is present, so an earlier value
            // survives a navigation that omits it.
            if (parameters != null && parameters.ContainsKey("FromNotification"))
            {
                IsFromNotification = parameters.GetValue<bool>("FromNotification");
            }

            if (parameters?.TryGetValue("TripDetails", out OwnerTripDetails ownerTripDetails) ?? false)
            {
                TripOwners = ownerTripDetails;
            }

            // TripOwners must be set by this point, either from the TripDetails parameter or from
            // an earlier call, because its BookingCode keys the invoice lookup.
            var invoiceDetails = await PaymentService.GetBookingInvoices(TripOwners.BookingCode);
            InvoiceDetails = invoiceDetails.Data;

            // The pattern test skips all flag logic and leaves InvoiceLines as it was when the
            // data is missing, its invoice list is null, or the list is empty.
            if (invoiceDetails.Data?.InvoicesDetails is {Count: > 0})
            {
                var newinvoices = new List<InvoiceDetails>(invoiceDetails.Data.InvoicesDetails);

                // An invoice awaiting authorization takes priority: ShowMsg becomes true and the
                // settled and pending checks below are skipped entirely.
                var authorizeInvoices = newinvoices.Where(a => a.PendingAction == PendingActionType.Authorize);
                if (authorizeInvoices.Count() > 0)
                {
                    ShowMsg = true;
                }
                else
                {
                    var settledCollectInvoices = newinvoices.Where(a =>
                        a.Status == TransactionStatus.FullySettled && a.PendingAction == PendingActionType.Collect);
                    var pendingInvoices = newinvoices.Where(a => a.Status == TransactionStatus.Pending);
                    // Both branches need more than one invoice, and the first branch wins.
                    // Invoices {FullySettled+Collect, Pending} give ShowFawry true, {Pending,
                    // Pending} give ShowMsg false, and a single Pending invoice changes neither
                    // flag.
                    if (newinvoices.Count > 1 && settledCollectInvoices.Count() >= 1)
                    {
                        ShowFawry = true;
                    }
                    else if (newinvoices.Count > 1 && pendingInvoices.Count() > 0)
                    {
                        ShowMsg = false;
                    }
                }


                // The rental check runs only when there is exactly one invoice. Any of its lines
                // whose Category equals either of the two listed strings clears ShowRental.
                if (newinvoices.Count == 1)
                {
                    foreach (var inv in newinvoices)
                    foreach (var line in inv.Lines)
                        if (line.Category == "Rental Charges" || line.Category == "رسوم الإيجار")
                        {
                            ShowRental = false;
                        }
                }

                InvoiceLines = newinvoices;
            }

            // Currency ends up null when StateManager holds no Country item or holds an object of
            // another type.
            var country = StateManager.Instance.GetItem("Country");
            Currency = (country as Common.Models.Address.Country)?.CurrencyName;

            // Only the first invoice's Total is formatted. With no data or no invoices, the
            // argument is null and string.Format renders it as empty, leaving just the currency.
            Total = NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, Currency,
                invoiceDetails?.Data?.InvoicesDetails?.FirstOrDefault()?.Total));

            HideLoading();
        }

        /// <summary>
        /// Acts only when the payload carries TripCode; otherwise nothing happens and no loading
        /// indicator is shown.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("TripCode"))
            {
                ShowLoading();
                var tripCode = parameters.GetValue<string>("TripCode");

                var tripDetails = await TripService.OwnerTripDetails(tripCode);

                if (tripDetails.Data == null)
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.noRequestFound, Core.FE.XAM.Resources.AppResource.ok);
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // This is the same shared key that CarPickupPageViewModel reads in its
                    // constructor and writes before opening Trip_OwnerStartTrip.
                    StateManager.Instance.SetItem("OwnerTripDetails", tripDetails.Data);
                    // OnNavigation makes its own ShowLoading and HideLoading calls, nested inside
                    // this method's outer pair.
                    await OnNavigation(new NavigationParameters
                    {
                        {"TripDetails", tripDetails.Data}, {"FromNotification", true}
                    }, NavigationMode.New);
                }
                
                HideLoading();
            }
        }
    }
}
