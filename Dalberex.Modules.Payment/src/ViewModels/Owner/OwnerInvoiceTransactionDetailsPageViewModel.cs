/*
 * Shows an owner's invoice details for either a finished transaction or an expected earning,
 * chosen by which key the navigation parameters carry. OnNavigation stores that item, sets the
 * header and description, and fetches invoice details by transaction number. It then calls
 * CheckTripState, which uses the host number to load the related booking, build the trip period
 * text and prepare the command that ExecuteCommand later runs. The expected-earning path also sets
 * IsPaymentStatus and maps a numeric status to a localized label. A loading indicator is shown for
 * the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Booking.OwnerBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Trips;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using CoreResource = Core.FE.XAM.Resources.AppResource;
using CommonResource = Dalberex.Common.Resources.AppResource;

namespace Dalberex.Modules.Payment.ViewModels.Owner
{
    public sealed class OwnerInvoiceTransactionDetailsPageViewModel : PageViewModel
    {
        private readonly IPaymentService _paymentService;
        /// <summary>
        /// OnNavigation sets one of this field and _ownerExpectedEarning, according to the
        /// parameter key that arrives; CheckTripState prefers the transaction when both are
        /// present.
        /// </summary>
        private OwnerTransaction _ownerTransaction;
        private OwnerExpectedEarning _ownerExpectedEarning;
        private BaseBooking _ownerBooking;
        private List<InvoiceDetails> _invoiceDetails;
        private List<ObservableInvoiceLine> _invoiceLines;
        private TransactionInvoices _transactionInvoice;
        private bool _isPaymentStatus;
        private string _header;
        private string _description;
        private string _tripPeriod;
        private string _paymentStatus;
        /// <summary>
        /// Null until CheckTripState has loaded a booking and chosen a target page.
        /// </summary>
        private DelegateCommand _detailsCommand;

        private List<ObservableInvoiceLine> ObservableLines { get; set; }

        public OwnerTransaction OwnerTransaction
        {
            get => _ownerTransaction;
            set => SetProperty(ref _ownerTransaction, value);
        }

        public OwnerExpectedEarning OwnerExpectedEarning
        {
            get => _ownerExpectedEarning;
            set => SetProperty(ref _ownerExpectedEarning, value);
        }

        public BaseBooking OwnerBooking
        {
            get => _ownerBooking;
            set => SetProperty(ref _ownerBooking, value);
        }

        public List<ObservableInvoiceLine> InvoiceLines
        {
            get => _invoiceLines;
            set => SetProperty(ref _invoiceLines, value);
        }

        public List<InvoiceDetails> InvoiceDetails
        {
            get => _invoiceDetails;
            set => SetProperty(ref _invoiceDetails, value);
        }

        public TransactionInvoices TransactionInvoices
        {
            get => _transactionInvoice;
            set => SetProperty(ref _transactionInvoice, value);
        }

        /// <summary>
        /// A plain auto-property with no change notification, copied by CheckTripState from the
        /// transaction or the expected earning.
        /// </summary>
        public string HostNumber { get; set; }

        public bool IsPaymentStatus
        {
            get => _isPaymentStatus;
            set => SetProperty(ref _isPaymentStatus, value);
        }

        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string TripPeriod
        {
            get => _tripPeriod;
            set => SetProperty(ref _tripPeriod, value);
        }

        public string PaymentStatus
        {
            get => _paymentStatus;
            set => SetProperty(ref _paymentStatus, value);
        }

        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// Shows the passed text in an alert with no title and a single OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand =>
            new DelegateCommand<string>(async description =>
            {
                await PageDialogService.DisplayAlertAsync(null, description, CoreResource.ok);
            });

        /// <summary>
        /// Looks up _detailsCommand only at execution time, so the bound command picks up the page
        /// chosen after the async loading; before then it does nothing.
        /// </summary>
        public DelegateCommand ExecuteCommand => new DelegateCommand(() => _detailsCommand?.Execute());

        public OwnerInvoiceTransactionDetailsPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService, IPaymentService paymentService) : base(navigationService,
            pageDialogService)
        {
            _paymentService = paymentService;
        }

        private Task LoadMockData()
        {
            var value = 100;
            var totalAdminFee = 21;
            var totalExpectedPayment = 19999;
            var totalVat = 389;

            TripPeriod = "22/08/2018 - 23/08/2018";

            ObservableLines = new List<ObservableInvoiceLine>
            {
                new ObservableInvoiceLine
                {
                    NetTotal = value,
                    Title = "Credit",
                    Category = null,
                    Description = null,
                    TypeCode = null,
                    HasLine = false,
                    InvoiceLineStyle = InvoiceLineStyle.Credit
                },
                new ObservableInvoiceLine
                {
                    NetTotal = value,
                    Title = "Credit",
                    Category = null,
                    Description = null,
                    TypeCode = null,
                    HasLine = false,
                    InvoiceLineStyle = InvoiceLineStyle.Credit
                },
                new ObservableInvoiceLine
                {
                    NetTotal = value,
                    Title = "Credit",
                    Category = null,
                    Description = "asd",
                    TypeCode = LinesTypeCodes.Rental.AsString(EnumFormat.Description),
                    HasLine = true,
                    InvoiceLineStyle = InvoiceLineStyle.Default
                }
            };

            InvoiceDetails = new List<InvoiceDetails>
            {
                new InvoiceDetails
                {
                    Discount = totalAdminFee,
                    Title = "DAILY RENTAL",
                    Lines = new List<InvoiceLine>(ObservableLines),
                    Total = totalExpectedPayment,
                    Vat = totalVat
                }
            };

            return Task.FromResult(0);
        }

        /// <summary>
        /// Resolves HostNumber, loads the matching booking, and from it fills TripPeriod and
        /// _detailsCommand. When no host number is found, nothing further happens.
        /// </summary>
        private async Task CheckTripState()
        {
            if (OwnerTransaction != null)
                HostNumber = OwnerTransaction.HostNumber;
            else if (OwnerExpectedEarning != null)
                HostNumber = OwnerExpectedEarning.HostNumber;
            if (!string.IsNullOrWhiteSpace(HostNumber))
            {
                // The ordinal, case-sensitive prefix check routes host numbers to the
                // extended-booking endpoint. For example, "EXB-12" takes this branch and "BK-12"
                // takes the regular one.
                if (HostNumber.StartsWith("EXB-", StringComparison.Ordinal))
                {
                    var extendedBookingResponse = await _paymentService.GetOwnerExtendedBookingDetails(HostNumber);
                    OwnerBooking = extendedBookingResponse.Data;
                }
                else
                {
                    var response = await _paymentService.GetOwnerBookingDetails(HostNumber);
                    OwnerBooking = response.Data;
                }

                // Trip dates are used only when a trip summary exists with both TripFrom and
                // TripTo set. Otherwise the booking's own BookFrom and BookTo range is used, and a
                // null booking skips both branches.
                if (OwnerBooking?.TripSummary is TripSummary tripSummary &&
                    !(tripSummary.TripFrom is null || tripSummary.TripTo is null))
                {
                    // Each date is localized and then passed through the current-culture number
                    // conversion before it fills the tripPeriod format string.
                    TripPeriod = string.Format(
                        AppResource.tripPeriod,
                        NumbersHandler.ConvertToCurrentCulture(
                            new DateTimeHandler(OwnerBooking.TripSummary.TripFrom).Localized),
                        NumbersHandler.ConvertToCurrentCulture(
                            new DateTimeHandler(OwnerBooking?.TripSummary.TripTo).Localized));

                    // With trip dates available, the details action opens the owner trip details
                    // page, keyed by trip code and vehicle code.
                    _detailsCommand =
                        new NavigationCommandHandler(NavigationService)
                            .OpenPage("Trip_OwnerTripDetails",
                                new NavigationParameters
                                {
                                    {"TripCode", OwnerBooking.TripSummary.TripCode},
                                    {"VehicleCode", OwnerBooking.VehicleSummary.Code}
                                });
                }
                else if (OwnerBooking != null)
                {
                    TripPeriod = string.Format(
                        AppResource.tripPeriod,
                        NumbersHandler.ConvertToCurrentCulture(new DateTimeHandler(OwnerBooking.BookFrom).Localized),
                        NumbersHandler.ConvertToCurrentCulture(new DateTimeHandler(OwnerBooking.BookTo).Localized));

                    // BookingCode comes from whichever of the two booking subtypes OwnerBooking
                    // is; for any other subtype the value is null.
                    _detailsCommand =
                        new NavigationCommandHandler(NavigationService)
                            .OpenPage("Booking_OwnerBookingDetails",
                                new NavigationParameters
                                {
                                    {"BookingCode", (OwnerBooking as BookingOwner)?.BookingCode ??
                                        (OwnerBooking as ExtensionBookingOwner)?.ExtendedBookingCode}
                                });
                }
            }
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            // The indicator wraps both branches. When neither key is present it is shown and
            // hidden with no data loaded.
            ShowLoading(null);
            // The transaction key is checked first, so when both keys are present the
            // expected-earning branch is skipped.
            if (parameters?.ContainsKey("OwnerTransaction") == true)
            {
                OwnerTransaction = parameters.GetValue<OwnerTransaction>("OwnerTransaction");
                Header = OwnerTransaction.Title;
                Description = OwnerTransaction.Description;

                var response = await _paymentService.GetInvoiceDetails(OwnerTransaction.TransactionNumber);
                // The single invoice goes into a one-item list to fit the InvoiceDetails list
                // property; the entry is added even when Data is null.
                InvoiceDetails = new List<InvoiceDetails> {response.Data};

                // Runs after OwnerTransaction is set, because CheckTripState reads its HostNumber.
                await CheckTripState();
            }
            else if (parameters?.ContainsKey("OwnerExpectedEarning") == true)
            {
                // Marks this as the expected-earning view, the only path that sets PaymentStatus.
                IsPaymentStatus = true;
                OwnerExpectedEarning = parameters.GetValue<OwnerExpectedEarning>("OwnerExpectedEarning");
                Header = AppResource.invoiceDetails;
                Description = OwnerExpectedEarning.Description;

                var response = await _paymentService.GetInvoiceDetails(OwnerExpectedEarning.TransactionNumber);
                InvoiceDetails = new List<InvoiceDetails> {response.Data};

                // The list assigned just above holds one entry, so this block runs on every
                // expected-earning navigation.
                if (InvoiceDetails?.Count > 0)
                {
                    // Assigning a fresh copy gives SetProperty a new reference, so it raises a
                    // change notification even though the items are unchanged.
                    var invoiceDetails = new List<InvoiceDetails>(InvoiceDetails);

                    InvoiceDetails = invoiceDetails;

                    // Status codes 1 to 4 map to localized labels, so for example 3 gives
                    // pendingOwnerApproval. Any other value leaves PaymentStatus as it was.
                    switch (OwnerExpectedEarning.Status)
                    {
                        case 1:
                            PaymentStatus = CommonResource.pendingAdminApproval;
                            break;
                        case 2:
                            PaymentStatus = AppResource.pendingDrarinoPayment;
                            break;
                        case 3:
                            PaymentStatus = AppResource.pendingOwnerApproval;
                            break;
                        case 4:
                            PaymentStatus = AppResource.pendingPickUp;
                            break;
                    }
                }

                // Runs after OwnerExpectedEarning is set, because CheckTripState falls back to its
                // HostNumber when there is no transaction.
                await CheckTripState();
            }

            // Reached only after every awaited call above has completed.
            HideLoading();
        }
    }
}
