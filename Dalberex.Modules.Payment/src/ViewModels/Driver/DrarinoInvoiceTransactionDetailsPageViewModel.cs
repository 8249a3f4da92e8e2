/*
 * Loads a driver's transaction with its invoice, the user's saved payment methods and the linked
 * booking, then derives what the details page shows from them. InitializeAsync fetches each part
 * and assigns it to a reactive property on the main thread. The constructor's pipelines turn those
 * properties into derived ones: the wrapped transaction, whether a payment retry is allowed, the
 * trip period, the amount still due, the settlement rows and the current payment method. The
 * commands navigate, show alerts or retry a charge, and all are registered as non-parallel through
 * the shared NoCommandsIsExecuting stream. Returning to the page by back navigation reloads the
 * payment methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Trips;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using EnumsNET;
using ReactiveUI;
using PaymentResource = Dalberex.Modules.Payment.Resources.AppResource;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class DrarinoInvoiceTransactionDetailsPageViewModel : ReactivePageViewModel
    {
        #region -- Private helpers --

        /// <summary>
        /// Besides the constructor's subscription to Exceptions, this handler also receives errors
        /// from the payment-method reload in OnNavigatedTo.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICreditCardService _creditCardService;
        private readonly IPaymentService _paymentService;

        #endregion

        #region -- Public properties --

        /// <summary>
        /// Set in InitializeAsync from the loaded transaction; each new value is wrapped into
        /// DrarinoTransaction by the first constructor pipeline.
        /// </summary>
        [Reactive] public Transaction Transaction { get; set; }
        
        /// <summary>
        /// The user's saved payment methods; its cards are searched by code to fill in credit card
        /// rows in Settlements and CurrentPaymentMethod, and it is reloaded on back navigation.
        /// </summary>
        [Reactive] public MyPaymentMethods UserPaymentMethod { get; set; }

        /// <summary>
        /// Although it is driven by Transaction, InitializeAsync also assigns it directly from a
        /// navigation parameter so a passed-in value shows before the transaction finishes loading.
        /// </summary>
        [ObservableAsProperty] public DrarinoTransaction DrarinoTransaction { get; set; }

        /// <summary>
        /// Loaded from the transaction's HostNumber; its concrete subtype decides which booking
        /// code the navigation commands send.
        /// </summary>
        [Reactive] public BaseBooking DriverBooking { get; set; }

        // ReSharper disable once MemberCanBePrivate.Global
        [ObservableAsProperty] public string TripPeriod { get; }

        /// <summary>
        /// Source of TotalDue and Settlements; it is fetched again after a successful credit card
        /// retry.
        /// </summary>
        [Reactive] public InvoiceDetails InvoiceDetails { get; set; }

        [ObservableAsProperty] public ObservableCollection<PaymentMethodObservable> Settlements { get; }

        /// <summary>
        /// True only when the transaction mode is Offline, the booking's method is CreditCard and
        /// the status is Open, Cancelled or PartiallySettled; for example Offline, CreditCard and
        /// Open gives true, while Offline, Cash and Open gives false. It also gates
        /// RetryPaymentCommand.
        /// </summary>
        [ObservableAsProperty] public bool CanTryPaymentAgain { get; }

        [ObservableAsProperty] public ObservableCollection<PaymentMethodObservable> CurrentPaymentMethod { get; }

        /// <summary>
        /// Total minus SettledAmount, null while InvoiceDetails is null because the nullable
        /// subtraction lifts a null operand; for example a total of 500 with 200 settled gives 300.
        /// </summary>
        [ObservableAsProperty] public decimal? TotalDue { get; }

        public ReactiveCommand<Unit, Unit> HowFawryPaymentWorksCommand { get; }

        public ReactiveCommand<Unit, Unit> LatePaymentPolicyCommand { get; }

        /// <summary>
        /// Shows the given text in an alert with no title and a single OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new DelegateCommand<string>(async description =>
        {
            await _pageDialogService.DisplayAlertAsync(null, description, AppResource.ok);
        });

        public ReactiveCommand<Unit, Unit> GoToDetailsCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangePaymentMethodCommand { get; }

        public ReactiveCommand<Unit, Unit> RetryPaymentCommand { get; }

        #endregion
        
        #region -- Overrides --
        
        /// <summary>
        /// The construction order matters. DrarinoTransaction, the payment-method streams and
        /// CanTryPaymentAgain must exist before the commands that depend on them are built.
        /// </summary>
        public DrarinoInvoiceTransactionDetailsPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            ICreditCardService creditCardService,
            IPaymentService paymentService)
        : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _paymentService = paymentService;
            _creditCardService = creditCardService;
            
            // --

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);
            
            // --

            this
                .WhenAnyValue(vm => vm.Transaction)
                .Select(transaction => transaction is null ? null : new DrarinoTransaction(transaction))
                .ToPropertyEx(this, vm => vm.DrarinoTransaction)
                .DisposeWith(Disposal);
            
            // --
            
            var driverPaymentMethod = this
                .WhenAnyValue(vm => vm.DriverBooking.PaymentMethod)
                .Select(x => (PaymentMethods?)x)
                .StartWith((PaymentMethods?)default);
            
            // Each StartWith seeds its stream with null so CombineLatest can emit before
            // DriverBooking or DrarinoTransaction has a value.
            var creditCardCodeChanged = this
                .WhenAnyValue(vm => vm.DriverBooking.CreditCardCode)
                .StartWith((string)default);
            
            // Parses the raw status through its invariant string as the enum's underlying value; a
            // number that matches no TransactionStatus member becomes null, which keeps
            // CanTryPaymentAgain false.
            var transactionStatus = this
                .WhenAnyValue(vm => vm.DrarinoTransaction.TransactionStatus)
                .Select(x => EnumsNET.Enums.TryParse(x.ToString(CultureInfo.InvariantCulture), false, out TransactionStatus value, EnumFormat.UnderlyingValue) ? (TransactionStatus?)value : default)
                .StartWith((TransactionStatus?)default);
            
            // Parsed the same way as the status; an unmatched value becomes null and fails the
            // Offline check.
            var transactionMode = this
                .WhenAnyValue(vm => vm.DrarinoTransaction.TransactionMode)
                .Select(x => EnumsNET.Enums.TryParse(x.ToString(CultureInfo.InvariantCulture), false, out PaymentMode value, EnumFormat.UnderlyingValue) ? (PaymentMode?)value : default)
                .StartWith((PaymentMode?)default);
            
            // --

            ObservableEx
                .CombineLatest(
                    driverPaymentMethod,
                    transactionStatus,
                    transactionMode
                )
                .Select(changed =>
                    changed.Item3 is PaymentMode.Offline &&
                    changed.Item1 is PaymentMethods.CreditCard &&
                    changed.Item2 is TransactionStatus.Open or TransactionStatus.Cancelled or TransactionStatus.PartiallySettled )
                .ToPropertyEx(this, vm => vm.CanTryPaymentAgain)
                .DisposeWith(Disposal);
            
            // --
            
            var tripFromChanged = this
                .WhenAnyValue(vm => vm.DriverBooking.BookFrom)
                .Select(bookFrom => (DateTime?)bookFrom)
                .StartWith((DateTime?)default);
            
            // BookFrom and BookTo are the booking's own times, used as the fallback for
            // TripPeriod.
            var tripToChanged = this
                .WhenAnyValue(vm => vm.DriverBooking.BookTo)
                .Select(bookTo => (DateTime?)bookTo)
                .StartWith((DateTime?)default);

            // The trip summary's times come as server strings and are converted by DateTimeHandler
            // from the server universal format into a date; a missing string stays null.
            var bookFromChanged = this
                .WhenAnyValue(vm => vm.DriverBooking.TripSummary.TripFrom)
                .Select(tripFrom => tripFrom is null ? (DateTime?)default : new DateTimeHandler(tripFrom, DateFormat.ServerUniversal, DateFormat.Universal).Date)
                .StartWith((DateTime?)default);
            
            var bookToChanged = this
                .WhenAnyValue(vm => vm.DriverBooking.TripSummary.TripTo)
                .Select(tripTo => tripTo is null ? (DateTime?)default : new DateTimeHandler(tripTo, DateFormat.ServerUniversal, DateFormat.Universal).Date)
                .StartWith((DateTime?)default);

            // TripPeriod prefers the trip summary pair (Item3, Item4) over the booking pair
            // (Item1, Item2); if only TripFrom is present, the summary pair is incomplete and the
            // booking's BookFrom and BookTo are used.
            ObservableEx
                .CombineLatest(
                    tripFromChanged,
                    tripToChanged,
                    bookFromChanged,
                    bookToChanged
                )
                .Select(changed =>
                {
                    if ( changed.Item3 is not null && changed.Item4 is not null )
                        return string.Format(PaymentResource.tripPeriod, new DateTimeHandler(changed.Item3.Value).Localized.ConvertToCurrentCulture(), new DateTimeHandler(changed.Item4.Value).Localized.ConvertToCurrentCulture());

                    if ( changed.Item1 is not null && changed.Item2 is not null )
                        return string.Format(PaymentResource.tripPeriod, new DateTimeHandler(changed.Item1.Value).Localized.ConvertToCurrentCulture(), new DateTimeHandler(changed.Item2.Value).Localized.ConvertToCurrentCulture());

                    // When neither pair is complete, no period is shown; a single date is never
                    // shown on its own.
                    return default;
                })
                .ToPropertyEx(this, vm => vm.TripPeriod)
                .DisposeWith(Disposal);
            
            // --
            
            this
                .WhenAnyValue(vm => vm.InvoiceDetails)
                .Select(invoiceDetails => invoiceDetails?.Total - invoiceDetails?.SettledAmount)
                .ToPropertyEx(this, vm => vm.TotalDue)
                .DisposeWith(Disposal);
            
            // --
            
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.InvoiceDetails.Settlements).StartWith((List<Settlement>)default),
                    this.WhenAnyValue(vm => vm.UserPaymentMethod))
                .Select(changed =>
                {
                    // Null or empty settlements give an empty list, which also covers the time
                    // before InvoiceDetails arrives because of the StartWith seed.
                    if ( changed.Item1 is null || changed.Item1.Count == 0 )
                        return new ObservableCollection<PaymentMethodObservable>();

                    var result = new ObservableCollection<PaymentMethodObservable>();

                    foreach ( var settlement in changed.Item1 )
                    {
                        // Settlements for a late return or an extension are shown as Unknown rows
                        // whatever their payment method, and the switch below is skipped for them.
                        if ( settlement.Type is SettlementTypes.ForLateReturn or SettlementTypes.ForExtension )
                        {
                            result.Add(
                                new PaymentMethodObservable(PaymentMethods.Unknown, null,
                                    settlement.SettledAmount.ToString(CultureInfo.InvariantCulture)
                                        .ConvertToCurrentCulture()));

                            continue;
                        }
                        
                        // A payment method with no matching case adds no row, so the list can be
                        // shorter than the invoice's settlements.
                        switch ( settlement.PaymentMethod )
                        {
                            case PaymentMethods.Cash:
                                result.Add(
                                    new PaymentMethodObservable(PaymentMethods.Cash, null,
                                        settlement.SettledAmount.ToString(CultureInfo.InvariantCulture)
                                            .ConvertToCurrentCulture()));
                                break;

                            case PaymentMethods.Unknown:
                                // Each amount is written with the invariant culture and then
                                // converted to the current culture for display.
                                result.Add( new PaymentMethodObservable(PaymentMethods.Unknown, null, settlement.SettledAmount.ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture()));
                                break;
                            
                            case PaymentMethods.CreditCard:
                                // The card is looked up by the settlement's own CreditCardCode
                                // among the user's cards, so it is null until UserPaymentMethod
                                // loads or when no card matches.
                                result.Add(new PaymentMethodObservable(PaymentMethods.CreditCard,
                                    changed.Item2?.Cards?.Cards?.FirstOrDefault(card => card.Code == settlement.CreditCardCode),
                                    settlement.SettledAmount.ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture()));
                                break;

                            case PaymentMethods.Package:
                                result.Add(
                                    new PaymentMethodObservable(PaymentMethods.Package, null,
                                        settlement.SettledAmount.ToString(CultureInfo.InvariantCulture)
                                            .ConvertToCurrentCulture()));
                                break;
                        }
                    }

                    return result;
                })
                .ToPropertyEx(this, vm => vm.Settlements, new ObservableCollection<PaymentMethodObservable>())
                .DisposeWith(Disposal);
            
            // --
            
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.UserPaymentMethod),
                    driverPaymentMethod,
                    creditCardCodeChanged
                )
                .Select(changed =>
                {
                    // With neither the user's methods nor the booking's method known, there is
                    // nothing to show.
                    if (changed.Item1 is null && changed.Item2 is null)
                        return new ObservableCollection<PaymentMethodObservable>();
                    
                    // The user's preferred method wins over the booking's; for example, a
                    // preferred Cash with a CreditCard booking yields a Cash row.
                    var preferred = changed.Item1?.PreferredPaymentMethod ?? changed.Item2;

                    if (preferred is null)
                        return new ObservableCollection<PaymentMethodObservable>();

                    // Every case builds a single row with no amount; only CreditCard resolves a
                    // card, looked up by the booking's CreditCardCode among the user's cards.
                    return preferred switch
                    {
                        PaymentMethods.Unknown =>
                            new ObservableCollection<PaymentMethodObservable>
                            {
                                new PaymentMethodObservable(PaymentMethods.Unknown, null, default)
                            },

                        PaymentMethods.Cash =>
                            new ObservableCollection<PaymentMethodObservable>
                            {
                                new PaymentMethodObservable(PaymentMethods.Cash, null, default)
                            },

                        PaymentMethods.CreditCard =>
                            new ObservableCollection<PaymentMethodObservable>
                            {
                                new PaymentMethodObservable(PaymentMethods.CreditCard,
                                    changed.Item1?.Cards?.Cards?.FirstOrDefault(c => c.Code == changed.Item3),
                                    default)
                            },

                        PaymentMethods.Package =>
                            new ObservableCollection<PaymentMethodObservable>
                            {
                                new PaymentMethodObservable(PaymentMethods.Package, null, default)
                            },

                        _ => new ObservableCollection<PaymentMethodObservable>()
                    };
                })
                .ToPropertyEx(this, vm => vm.CurrentPaymentMethod, new ObservableCollection<PaymentMethodObservable>())
                .DisposeWith(Disposal);
            
            // --

            HowFawryPaymentWorksCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteHowFawryPaymentWorksCommand, NoCommandsIsExecuting, Exceptions);
            // Each command can run only while NoCommandsIsExecuting allows it, and its failures
            // are routed to Exceptions, which the constructor hands to the exception handler.
            LatePaymentPolicyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteLatePaymentPolicyCommand, NoCommandsIsExecuting, Exceptions);
            GoToDetailsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToDetailsCommand, NoCommandsIsExecuting, Exceptions);
            ChangePaymentMethodCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangePaymentMethodCommand, NoCommandsIsExecuting, Exceptions);
            
            // Retry needs both no command running and CanTryPaymentAgain, so CanTryPaymentAgain
            // must be built before this line.
            var retryCanExecute = ObservableEx
                .CombineLatest(NoCommandsIsExecuting, this.WhenAnyValue(vm => vm.CanTryPaymentAgain))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            RetryPaymentCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRetryPaymentCommand, retryCanExecute, Exceptions);
            
            // Ties the page's busy state to whether any command is running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            
            // --
            
            RegisterNonParallelCommands(
                HowFawryPaymentWorksCommand.IsExecuting,
                LatePaymentPolicyCommand.IsExecuting,
                GoToDetailsCommand.IsExecuting,
                ChangePaymentMethodCommand.IsExecuting,
                RetryPaymentCommand.IsExecuting
                );
        }

        // --

        private async Task ExecuteHowFawryPaymentWorksCommand() => 
            await NavigationService.NavigateAsync("Dalberex_HowFawryWorks");
        
        /// <summary>
        /// Shows a fixed notice in an alert with no title.
        /// </summary>
        private async Task ExecuteLatePaymentPolicyCommand() => 
            await _pageDialogService.DisplayAlertAsync(null, "Coming soon.", AppResource.ok);

        /// <summary>
        /// Goes to the trip details when the booking has a trip summary with both times; otherwise,
        /// if a booking is loaded, it goes to the booking details.
        /// </summary>
        private async Task ExecuteGoToDetailsCommand()
        {
            var tripSummary = DriverBooking?.TripSummary;

            if (tripSummary is not null && tripSummary.TripFrom is not null && tripSummary.TripTo is not null)
            {
                await NavigationService.NavigateAsync("Trip_TripDetails", new NavigationParameters
                {
                    {"TripCode", DriverBooking.TripSummary.TripCode},
                    {"VehicleCode", DriverBooking.VehicleSummary.Code}
                });

                return;
            }

            if (DriverBooking is not null)
            {
                // The booking code depends on the subtype: an extended booking sends
                // ExtendedBookingCode, a plain BookingDriver sends BookingCode, and any other type
                // sends null. The first matching arm wins.
                await NavigationService.NavigateAsync("Booking_BookingDetails", new NavigationParameters
                {
                    {"BookingCode", DriverBooking switch
                    {
                        BaseExtendedBooking extended => extended.ExtendedBookingCode,
                        BookingDriver booking => booking.BookingCode,
                        _ => null
                    }}
                });
            }
        }

        private async Task ExecuteChangePaymentMethodCommand()
        {
            // Sends the booking code, with ExtendedBookingCode for an ExtensionBookingDriver,
            // along with the booking's current method and card code. With no booking loaded, all
            // three values are null.
            var parameters = new NavigationParameters
            {
                {
                    "BookingCode", DriverBooking switch
                    {
                        ExtensionBookingDriver extended => extended.ExtendedBookingCode,
                        BookingDriver booking => booking.BookingCode,
                        _ => null
                    }
                },
                {"PaymentMethod", DriverBooking?.PaymentMethod},
                {"CreditCardCode", DriverBooking?.CreditCardCode}
            };

            await NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods", parameters);
        }
        
        /// <summary>
        /// Does nothing when the invoice number is blank. A Package booking goes to the credit card
        /// page for that invoice. A CreditCard booking is charged directly, then the invoice is
        /// reloaded. Any other method does nothing.
        /// </summary>
        private async Task ExecuteRetryPaymentCommand()
        {
            var invoiceNumber = InvoiceDetails?.InvoiceNumber;

            if (!string.IsNullOrWhiteSpace(invoiceNumber))
            {
                if (DriverBooking.PaymentMethod == PaymentMethods.Package)
                {
                    await NavigationService.NavigateAsync("Identity_CreditCardMethod", new NavigationParameters
                    {
                        {"InvoiceNumber", invoiceNumber}
                    });
                }
                else if (DriverBooking.PaymentMethod == PaymentMethods.CreditCard)
                {
                    var creditCardCode = DriverBooking?.CreditCardCode;
                    // If the charge throws, the error leaves the command before any reload or
                    // success alert.
                    await _creditCardService.ChargeCreditCard(invoiceNumber, creditCardCode);
                    
                    // The reload keys on the transaction's number, so it refreshes InvoiceDetails
                    // and through it TotalDue and Settlements.
                    var invoiceDetailsObservable = CreateInvoiceDetailsObservable(Transaction.TransactionNumber);

                    invoiceDetailsObservable
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(invoiceDetails =>
                        {
                            InvoiceDetails = invoiceDetails;
                        });

                    // The success alert is shown while the reload runs; the await below then waits
                    // for the reload to finish.
                    await _pageDialogService.DisplayAlertAsync(null, PaymentResource.paymentSuccessed, AppResource.ok);

                    await invoiceDetailsObservable;
                }
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs first; a DrarinoTransaction passed in as a parameter is
            // then shown until the loaded Transaction replaces it through the pipeline.
            await base.InitializeAsync(parameters);

            // A DrarinoTransaction passed in by the caller is shown immediately. It is replaced
            // once the transaction loaded below arrives.
            if ( parameters.TryGetValue("Transaction", out DrarinoTransaction drarinoTransaction) )
            {
                DrarinoTransaction = drarinoTransaction;
            }

            string transactionNumber = null;
            // If the parameter is absent, transactionNumber stays null and is passed on as is.
            parameters?.TryGetValue("TransactionNumber", out transactionNumber);
            
            // -- Transaction
            
            var transactionObservable = CreateTransactionObservable(transactionNumber);

            // Every load assigns its result through ObserveOn on the main thread, so bound
            // properties and the pipelines that depend on them update on the UI thread.
            transactionObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(transaction => Transaction = transaction);
            
            // -- Invoice Details
            
            var invoiceDetailsObservable = CreateInvoiceDetailsObservable(transactionNumber);
            
            invoiceDetailsObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(invoiceDetails =>
                {
                    InvoiceDetails = invoiceDetails;
                });
            
            // -- User Payment Method
            
            var userPaymentMethodObservable = CreatePaymentMethodsObservable();

            userPaymentMethodObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(paymentMethod =>
                {
                    UserPaymentMethod = paymentMethod;
                });
            
            // -- Driver Booking
            
            var driverBookingObservable = transactionObservable
                .Select(transaction => transaction?.HostNumber)
                .SelectMany(hostNumber => CreateBookingDetailsObservable(hostNumber));
            
            // The booking load is chained through SelectMany on the transaction's HostNumber, so
            // it starts only after the transaction emits.
            driverBookingObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(bookingDetails =>
                {
                    DriverBooking = bookingDetails;
                });
            
            // -- Awaiting

            await transactionObservable;
            // Awaiting an observable waits for it to complete, so initialization finishes only
            // after all four loads are done, and an error in any of them surfaces here.
            await invoiceDetailsObservable;
            await userPaymentMethodObservable;
            await driverBookingObservable;
        }
        
        /// <summary>
        /// Runs as async void, so nothing awaits it. On back navigation it reloads the user's
        /// payment methods to pick up changes made on another page.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                var userPaymentMethodObservable = CreatePaymentMethodsObservable();

                userPaymentMethodObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(paymentMethod =>
                    {
                        // Errors in the reload go to the exception handler instead of ending the
                        // app.
                        UserPaymentMethod = paymentMethod;
                    }, _exceptionHandler.Handle);

                // Catch replaces a failure with null so that this await does not throw inside an
                // async void method.
                await userPaymentMethodObservable.Catch(Observable.Return<MyPaymentMethods>(null));
            }
        }

        #endregion
    }
}
