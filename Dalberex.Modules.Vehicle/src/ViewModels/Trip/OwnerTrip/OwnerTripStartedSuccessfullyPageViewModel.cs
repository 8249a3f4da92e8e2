/*
 * Shows the confirmation after an owner starts a trip, together with the booking's invoice and
 * total. The constructor takes OwnerTripDetails from the shared StateManager. OnNavigation uses
 * its BookingCode to fetch invoices from the payment service, fills InvoiceDetails, InvoiceLines,
 * Currency and Total, and then asks for a store review. The Ok command writes the trip details and
 * a view mode back into StateManager before it navigates to the trip details page.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class OwnerTripStartedSuccessfullyPageViewModel : PageViewModel
    {
        public readonly ITripService TripService;
        public readonly IPaymentService PaymentService;
        private string _currency;
        private readonly IInAppReview _inAppReview;
        private OwnerTripDetails _ownerTripDetails;
        private string _total;
        private List<InvoiceDetails> _invoiceLines;
        private TransactionInvoices _invoiceDetails;
        private bool _credit;

        public List<InvoiceDetails> InvoiceLines
        {
            get
            {
                return _invoiceLines;
            }
            set
            {
                SetProperty(ref _invoiceLines, value);
            }
        }

        public bool Credit
        {
            get
            {
                return _credit;
            }
            set
            {
                SetProperty(ref _credit, value);
            }
        }
        public TransactionInvoices InvoiceDetails
        {
            get
            {
                return _invoiceDetails;
            }
            set
            {
                SetProperty(ref _invoiceDetails, value);
            }
        }

        public OwnerTripDetails OwnerTripDetails
        {
            get
            {
                return _ownerTripDetails;
            }
            set
            {
                SetProperty(ref _ownerTripDetails, value);
            }
        }

        public string Total
        {
            get
            {
                return _total;
            }
            set
            {
                SetProperty(ref _total, value);
            }
        }

        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                SetProperty(ref _currency, value);
            }
        }

        public DelegateCommand GoBack
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).GoBack();
            }
        }

        public DelegateCommand Ok
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    ShowLoading();
                    // These values are stored in StateManager because the navigation call below
                    // passes no parameters.
                    StateManager.Instance.SetItem("OwnerTripDetails", OwnerTripDetails);
                    StateManager.Instance.SetItem("BrowseVehicleDetailsMode", BrowseVehicleDetailsMode.ViewOwnerTripDetails);

                    // The leading slash makes Prism navigate absolutely, which replaces the
                    // navigation stack with a new NavigationPage that holds the trip details page.
                    await NavigationService.NavigateAsync("/NavigationPage/Trip_OwnerTripDetails");
                });
            }
        }

        public DelegateCommand OpenPayoutPolicyCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).OpenPage("Trip_PayOutPolicy");
            }
        }

        public DelegateCommand<string> ShowDescriptionCommand
        {
            get
            {
                return new DelegateCommand<string>(async (description) =>
                {
                    // The null title shows an alert with only the tapped description and an OK
                    // button.
                    await PageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok);
                });
            }
        }

        public OwnerTripStartedSuccessfullyPageViewModel(IPaymentService paymentService, ITripService tripService, INavigationService navigationService, IPageDialogService pageDialogService, IInAppReview inAppReview) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            _inAppReview = inAppReview;
            PaymentService = paymentService;
            // If the state item is missing or has another type, an empty OwnerTripDetails is used
            // instead. OnNavigation can then read BookingCode without a null check, and the
            // invoice request runs with that object's default BookingCode.
            OwnerTripDetails = StateManager.Instance.GetItem("OwnerTripDetails") as OwnerTripDetails ?? new OwnerTripDetails();
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            // response and response.Data are read with "?." here, as in the Total line below.
            var response = await PaymentService.GetBookingInvoices(OwnerTripDetails.BookingCode);
            InvoiceDetails = response?.Data;

            // When there are no invoice lines, InvoiceLines keeps its previous value, which is
            // null on the first load.
            if (response?.Data?.InvoicesDetails != null && response.Data.InvoicesDetails.Count > 0)
            {
                var invoicelst = new List<InvoiceDetails>(response.Data.InvoicesDetails);

                InvoiceLines = invoicelst;
            }

            var country = StateManager.Instance.GetItem("Country") as Country;
            Currency = country?.CurrencyName;
            // Only the first invoice line's total is shown. With no lines, the total argument is
            // null and string.Format renders it as empty text, so only the currency part of the
            // format remains.
            Total = NumbersHandler.ConvertToCurrentCulture(string.Format(Resources.AppResource.currencyBalanceFormat, Currency, response?.Data?.InvoicesDetails?.FirstOrDefault()?.Total));
            HideLoading();

            // The loading indicator is already hidden before the review prompt. Platforms other
            // than iOS and Android get no prompt.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _inAppReview.LaunchReview();
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                await Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
            }
        }
    }
}
