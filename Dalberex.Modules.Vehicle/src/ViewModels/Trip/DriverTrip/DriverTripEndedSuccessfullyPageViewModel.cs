/*
 * Backs the page shown after a driver's trip ends. It loads the trip details, the booking's
 * invoices and the user's saved payment methods. Constructor pipelines turn the three settable
 * properties (TripDetails, InvoiceDetails, UserPaymentMethod) into read-only derived values, so
 * loaders only assign those three on the main thread. InitializeAsync does the first load, and
 * OnNavigatedTo reloads trip and payment methods when the user navigates back to the page. Every
 * command's can-execute includes NoCommandsIsExecuting, and leaving via CanNavigateAsync depends
 * on a flag that only the OK command sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class DriverTripEndedSuccessfullyPageViewModel : ReactivePageViewModel, IConfirmNavigationAsync
    {
        #region Fields

        private readonly IPageDialogService _pageDialogService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly ICreditCardService _creditCardService;
        private readonly IPaymentService _paymentService;
        private readonly ITripService _tripService;
        /// <summary>
        /// A line with status Unbilled, Processed or Uncollectible counts as unpaid, and any other
        /// status counts as settled. It is used both for UnpaidInvoiceLines and for the success
        /// check after a retry, so the two always agree.
        /// </summary>
        private static readonly Func<InvoiceDetails, bool> _isInvoiceNotFullyPaid = invoiceDetail =>
            invoiceDetail.Status == TransactionStatus.Unbilled ||
            invoiceDetail.Status == TransactionStatus.Processed ||
            invoiceDetail.Status == TransactionStatus.Uncollectible;

        /// <summary>
        /// CanNavigateAsync returns this flag when Prism asks to leave the page. It is true only
        /// while ExecuteOkCommand is awaiting its navigation.
        /// </summary>
        private bool _canGoBack;
        #endregion Fields

        #region Properties

        [Reactive] public MyPaymentMethods UserPaymentMethod { get; set; }
        [Reactive] public DriverTripDetails TripDetails { get; set; }
        [Reactive] public TransactionInvoices InvoiceDetails { get; set; }
        /// <summary>
        /// Maps a null TripDetails to NotStarted. Otherwise it casts the trip's own status value.
        /// </summary>
        [ObservableAsProperty] public TripStatus TripStatus { get; }
        [ObservableAsProperty] public List<InvoiceDetails> InvoiceLines { get; }
        /// <summary>
        /// Null rather than an empty array when no line is unpaid, so readers test it with ?.Length
        /// &gt; 0.
        /// </summary>
        [ObservableAsProperty] public InvoiceDetails[] UnpaidInvoiceLines { get; }
        [ObservableAsProperty] public bool IsPartiallyPaid { get; }
        /// <summary>
        /// True only when the trip is paid by credit card and at least one invoice line is still
        /// unpaid.
        /// </summary>
        [ObservableAsProperty] public bool CanTryPaymentAgain { get; }
        /// <summary>
        /// Holds at most one entry, which describes the payment method to display.
        /// </summary>
        [ObservableAsProperty] public ObservableCollection<PaymentMethodObservable> CurrentPaymentMethod { get; }
        [ObservableAsProperty] public decimal? TotalDue { get; }

        public ReactiveCommand<Unit, Unit> OkCommand { get; }
        public ReactiveCommand<Unit, Unit> HowFawryPaymentWorksCommand { get; }
        public ReactiveCommand<Unit, Unit> RetryPaymentCommand { get; }
        public ReactiveCommand<Unit, Unit> ChangePaymentMethodCommand { get; }

        #endregion Properties

        #region Constructors

        public DriverTripEndedSuccessfullyPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            ICreditCardService creditCardService,
            IPaymentService paymentService,
            ITripService tripService)
            : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _exceptionHandler = exceptionHandler;
            _creditCardService = creditCardService;
            _paymentService = paymentService;
            _tripService = tripService;

            #region Observables

            // Exceptions from the commands reach this stream through Exceptions.AsObserver and are
            // passed to the shared handler.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            var tripDetailsValueChangedObservable =
                this.WhenAnyValue(vm => vm.TripDetails);

            var invoiceValueChangedObservable = this.WhenAnyValue(vm => vm.InvoiceDetails);

            // InvoiceLines is never null. A null InvoiceDetails or a null list inside it becomes
            // an empty list, so the Where in the next pipeline never sees null.
            invoiceValueChangedObservable
                .Select(invoiceDetails => invoiceDetails?.InvoicesDetails ?? new List<InvoiceDetails>())
                .ToPropertyEx(this, x => x.InvoiceLines, new List<InvoiceDetails>())
                .DisposeWith(Disposal);

            // TotalDue stays null until an invoice with a total is loaded.
            invoiceValueChangedObservable
                .Select(invoiceDetails => invoiceDetails?.Total)
                .ToPropertyEx(this, x => x.TotalDue)
                .DisposeWith(Disposal);

            var invoiceLinesChanged = this.WhenAnyValue(vm => vm.InvoiceLines);

            // For example, one Unbilled line plus one line with another status gives a one-element
            // array. An empty list, or one where every line is settled, gives null.
            invoiceLinesChanged
                .Select(invoiceLines => invoiceLines.Where(_isInvoiceNotFullyPaid).ToArray() is {Length: > 0} lines?
                    lines :
                    null)
                .ToPropertyEx(this, x => x.UnpaidInvoiceLines)
                .DisposeWith(Disposal);

            // A chained WhenAnyValue emits nothing while TripDetails is null. StartWith(null)
            // gives CombineLatest a first value anyway, so the combined properties compute before
            // the trip loads.
            IObservable<PaymentMethods?> paymentMethodChangedObservable = this
                .WhenAnyValue(vm => vm.TripDetails.PaymentMethod)
                .Select(x => (PaymentMethods?) x)
                .StartWith(null as PaymentMethods?);

            // Seeded with null for the same reason, so the payment-method pipeline can fire before
            // TripDetails arrives.
            var creditCardCodeChangedObservable = this
                .WhenAnyValue(vm => vm.TripDetails.CreditCardCode)
                .StartWith(null as string);

            // A null array gives null?.Length > 0, which is false, so this stream is always a
            // plain true or false.
            var unpaidInvoicesChangedObservable = this.WhenAnyValue(vm => vm.UnpaidInvoiceLines)
                .Select(x => x?.Length > 0);

            // deferSubscription false subscribes at once, so the property tracks changes even
            // before the view reads it.
            unpaidInvoicesChangedObservable.ToPropertyEx(
                    this,
                    vm => vm.IsPartiallyPaid,
                    initialValue: false,
                    deferSubscription: false)
                .DisposeWith(Disposal);

            // Example: CreditCard with unpaid lines gives true. Cash with unpaid lines gives
            // false. The seeded null method gives false until the trip loads.
            ObservableEx
                .CombineLatest(paymentMethodChangedObservable, unpaidInvoicesChangedObservable)
                .Select(changed => changed.Item1 == PaymentMethods.CreditCard && changed.Item2)
                .ToPropertyEx(
                    this,
                    vm => vm.CanTryPaymentAgain,
                    initialValue: false,
                    deferSubscription: false)
                .DisposeWith(Disposal);

            tripDetailsValueChangedObservable
                .Select(tripDetails => tripDetails == null ? TripStatus.NotStarted : (TripStatus) tripDetails.TripStatus)
                .ToPropertyEx(
                    this,
                    vm => vm.TripStatus,
                    initialValue: TripStatus.NotStarted,
                    deferSubscription: false);

            // Combines the user's saved methods, the trip's method and the trip's card code into
            // the single entry to display.
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.UserPaymentMethod),
                    paymentMethodChangedObservable,
                    creditCardCodeChangedObservable)
                .Select(changed =>
                {
                    // Both sources are still unloaded, which is the initial state, so nothing is
                    // shown.
                    if (changed.Item1 == null && changed.Item2 == null)
                        return new ObservableCollection<PaymentMethodObservable>();

                    // The user's preferred method wins whenever it is set. For example, preferred
                    // Cash with a CreditCard trip shows Cash. With no preference, the trip's
                    // method is used.
                    var paymentMethod = changed.Item1?.PreferredPaymentMethod ?? changed.Item2;

                    // For CreditCard, the entry carries the saved card whose Code equals the
                    // trip's card code, or null if no saved card matches or the cards are not
                    // loaded. Unlisted values produce an empty collection.
                    return paymentMethod switch
                    {
                        PaymentMethods.Unknown => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(PaymentMethods.Unknown)
                        },
                        PaymentMethods.Cash => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(PaymentMethods.Cash)
                        },
                        PaymentMethods.CreditCard => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(PaymentMethods.CreditCard,
                                changed.Item1?.Cards?.Cards?.FirstOrDefault(c => c.Code == changed.Item3))
                        },
                        PaymentMethods.FawryPOS => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(PaymentMethods.FawryPOS)
                        },
                        _ => new ObservableCollection<PaymentMethodObservable>()
                    };
                })
                .ToPropertyEx(this, x => x.CurrentPaymentMethod, new ObservableCollection<PaymentMethodObservable>())
                .DisposeWith(Disposal);
            #endregion Observables

            #region Commands

            OkCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOkCommand,
                NoCommandsIsExecuting, Exceptions.AsObserver());
            
            HowFawryPaymentWorksCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteHowFawryPaymentWorksCommand,
                NoCommandsIsExecuting, Exceptions.AsObserver());

            // Retry is gated by both the no-command-running stream and the presence of unpaid
            // lines, joined by ReactiveHelpers.CanExecuteCombiner.
            var retryPaymentCanExecute = ObservableEx.CombineLatest(
                NoCommandsIsExecuting,
                unpaidInvoicesChangedObservable
            ).Select(ReactiveHelpers.CanExecuteCombiner);

            RetryPaymentCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteRetryPaymentCommand,
                    retryPaymentCanExecute,
                    Exceptions.AsObserver());

            ChangePaymentMethodCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteChangePaymentMethodCommand,
                    NoCommandsIsExecuting, Exceptions.AsObserver());
            #endregion Commands

            // Drives the page's busy state from the same stream that gates the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Must run after all four commands are assigned, because it reads each command's
            // IsExecuting stream.
            RegisterNonParallelCommands(
                OkCommand.IsExecuting,
                HowFawryPaymentWorksCommand.IsExecuting,
                RetryPaymentCommand.IsExecuting,
                ChangePaymentMethodCommand.IsExecuting);
        }

        #endregion Constructors

        #region Methods

        private async Task ExecuteOkCommand()
        {
            // The flag is raised only around this navigation so CanNavigateAsync lets it through.
            // It is lowered afterwards so later attempts are refused again.
            _canGoBack = true;
            await NavigationService.GoBackToRouteAsync("Dalberex_DriverHome");
            _canGoBack = false;
        }

        private async Task ExecuteHowFawryPaymentWorksCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_HowFawryWorks");
        }

        private async Task ExecuteRetryPaymentCommand()
        {
            // Charges each unpaid line in turn with the trip's card, and each charge's result is
            // discarded. A charge that throws ends the loop, and the exception reaches the
            // Exceptions stream through the command.
            var unpaidInvoice = UnpaidInvoiceLines;

            foreach (var invoice in unpaidInvoice)
            {
                var invoiceNumbers = invoice.InvoiceNumber;
                var creditCardCode = TripDetails.CreditCardCode;

                _ = await _creditCardService.ChargeCreditCard(invoiceNumbers, creditCardCode);
            }

            // Reloads the booking's invoices. Assigning InvoiceDetails recomputes the unpaid
            // lines, IsPartiallyPaid and CanTryPaymentAgain.
            var invoiceDetails =
                CreateBookingInvoicesObservable(TripDetails.BookingCode);

            invoiceDetails.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(invoiceDetails => { InvoiceDetails = invoiceDetails; });

            // Awaiting an observable yields its last value, here the reloaded invoices used for
            // the check below.
            var reloadedInvoices = await invoiceDetails;

            // The success alert appears only when the reloaded invoices have no unpaid lines left.
            if (reloadedInvoices?.InvoicesDetails?.Any(_isInvoiceNotFullyPaid) != true)
                await _pageDialogService.DisplayAlertAsync(null,
                    AppResource.paymentSuccessful, Core.FE.XAM.Resources.AppResource.ok);
        }

        /// <summary>
        /// Hands the current booking, method and card code to the payment-method page. A null
        /// TripDetails sends nulls for all three.
        /// </summary>
        private async Task ExecuteChangePaymentMethodCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods",
                new NavigationParameters
                {
                    {"BookingCode", TripDetails?.BookingCode},
                    {"PaymentMethod", TripDetails?.PaymentMethod},
                    {"CreditCardCode", TripDetails?.CreditCardCode},
                });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            IObservable<DriverTripDetails> tripDetailsObservable;

            // Source priority is full trip details passed in, then a trip code to fetch by, then
            // null.
            if (parameters.TryGetValue<DriverTripDetails>("TripDetails", out var tripDetails))
            {
                tripDetailsObservable = Observable.Return(tripDetails);
            }
            else if (parameters.TryGetValue<string>("TripCode", out var tripCode))
            {
                tripDetailsObservable = CreateTripDetailsObservable(tripCode);
            }
            else
            {
                // With neither parameter, TripDetails becomes null and the invoice request below
                // receives a null booking code.
                tripDetailsObservable = Observable.Return((DriverTripDetails) null!);
            }

            tripDetailsObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(tripDetails => TripDetails = tripDetails);

            // Requests the booking's invoices once the trip, and so its booking code, is known.
            var invoiceDetails = tripDetailsObservable.Select(tripDetails => tripDetails?.BookingCode)
                .SelectMany(bookingCode => CreateBookingInvoicesObservable(bookingCode));

            invoiceDetails.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(bookingInvoice => { InvoiceDetails = bookingInvoice; });

            var userPaymentMethodDetails = CreatePaymentMethodsObservable();

            userPaymentMethodDetails.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(paymentMethod => UserPaymentMethod = paymentMethod);

            // Awaiting each observable keeps InitializeAsync pending until all three loads finish.
            // A failure in any load surfaces here as an exception.
            await tripDetailsObservable;
            await invoiceDetails;
            await userPaymentMethodDetails;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only on returning to this page are the trip and saved payment methods fetched again,
            // since they may have changed meanwhile. This path reads TripDetails.TripCode, so it
            // expects TripDetails to be loaded. Invoices are not reloaded here.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                var tripDetailsObservable = CreateTripDetailsObservable(TripDetails.TripCode)
                    .ObserveOn(RxApp.MainThreadScheduler);

                tripDetailsObservable.Subscribe(tripDetails => { TripDetails = tripDetails; });

                var userPaymentMethodDetails = CreatePaymentMethodsObservable().ObserveOn(RxApp.MainThreadScheduler);

                userPaymentMethodDetails.Subscribe(paymentMethod => UserPaymentMethod = paymentMethod);
            }
        }

        public Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            return Task.FromResult(_canGoBack);
        }

        #endregion Methods
    }
}
