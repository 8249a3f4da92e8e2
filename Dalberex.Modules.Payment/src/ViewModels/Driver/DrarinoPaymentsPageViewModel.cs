/*
 * Shows a driver's payment transactions and balances and loads them from the payment service when
 * the page is navigated to or its tab becomes active. InitializeAsync reads UserRole and Currency
 * from user settings and shared state. UserRole sets IsGuest, which makes a refresh return nothing
 * instead of calling the service. Each refresh result is diffed into a keyed cache that feeds the
 * bound DrarinoPayments list and HasPayments, and the same result also drives TransactionMode,
 * TotalBalance and AvailableBalance. All four commands share the NoCommandsIsExecuting gate and
 * the Exceptions stream, so any command failure goes to the injected exception handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed class DrarinoPaymentsPageViewModel : ReactivePageViewModel, IActiveAware, IIsGuestHolder
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IPaymentService _paymentService;
        /// <summary>
        /// Holds the raw transactions from the latest refresh, keyed by TransactionNumber. It is
        /// the single source for DrarinoPayments and HasPayments.
        /// </summary>
        private readonly SourceCache<Transaction, string> _transactionsCache;
     
        private readonly ReadOnlyObservableCollection<DrarinoTransaction> _drarinoPayments;

        private readonly bool _isGuest;
        private readonly bool _hasPayments;
        private readonly bool _isRefreshing;
        private readonly PaymentMode _transactionMode;

        private readonly string _totalBalance;
        private readonly string _availableBalance;

        private string _currency;
        private UserRole _userRole;
        private bool _isActive;

        [Reactive]
        public string Currency
        {
            get => _currency;
            set => this.RaiseAndSetIfChanged(ref _currency, value);
        }

        [Reactive]
        public UserRole UserRole
        {
            get => _userRole;
            set => this.RaiseAndSetIfChanged(ref _userRole, value);
        }

        [ObservableAsProperty]
        public bool IsGuest => _isGuest;

        [ObservableAsProperty]
        public bool HasPayments => _hasPayments;

        [ObservableAsProperty]
        public bool IsRefreshing => _isRefreshing;

        public ReadOnlyObservableCollection<DrarinoTransaction> DrarinoPayments => _drarinoPayments;

        [ObservableAsProperty]
        public PaymentMode TransactionMode => _transactionMode;

        [ObservableAsProperty]
        public string TotalBalance => _totalBalance;

        [ObservableAsProperty]
        public string AvailableBalance => _availableBalance;

        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; }

        public ReactiveCommand<DrarinoTransaction, Unit> TransactionSelectedCommand { get; }

        public ReactiveCommand<Unit, PaymentTransactions> RefreshTransactionsCommand { get; }

        /// <summary>
        /// The commands are created before the subscriptions that read RefreshTransactionsCommand,
        /// because those subscriptions would fail on a null command if the order were swapped.
        /// </summary>
        public DrarinoPaymentsPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IUserSettingsManager userSettingsManager, IPaymentService paymentService) : base(navigationService, cultureManager)
        {
            _transactionsCache = new SourceCache<Transaction, string>(transaction => transaction.TransactionNumber);
            _userSettingsManager = userSettingsManager;
            _paymentService = paymentService;

            var whenUserRoleChanges = this.WhenAnyValue(vm => vm.UserRole);
            var whenCurrencyChanges = this.WhenAnyValue(vm => vm.Currency);

            // Both Drarino and Applicant count as guests. ExecuteRefreshTransactionsCommand checks
            // this value before fetching.
            whenUserRoleChanges
                .Select(userRole => userRole == UserRole.Guest || userRole == UserRole.GuestOwner)
                .ToPropertyEx(this, vm => vm.IsGuest)
                .DisposeWith(Disposal);

            // Items are keyed by TransactionNumber and wrapped as DrarinoTransaction. Changes are
            // moved to the main thread before Bind because the bound collection is read by the UI.
            // A change set of more than 25 items resets the collection instead of raising one
            // notification per item. DisposeMany disposes wrappers as they are removed.
            _transactionsCache
                .Connect()
                .Transform(transaction => new DrarinoTransaction(transaction))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _drarinoPayments, 25)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // HasPayments follows the cache size. For example, a refresh that returns an empty
            // list removes every entry, the count drops to 0 and HasPayments becomes false.
            _transactionsCache
                .CountChanged
                .Select(count => count > 0)
                .ToPropertyEx(this, x => x.HasPayments)
                .DisposeWith(Disposal);
            
            // WhenAnyValue emits the current IsActive on subscribe. That first emission raises
            // IsActiveChanged before the listener below is attached, so it does not trigger a
            // refresh. Every later change does.
            this.WhenAnyValue(vm => vm.IsActive)
                .Subscribe(_ =>
                {
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                })
                .DisposeWith(Disposal);

            // Every IsActiveChanged raise leads to RefreshIfNeeded, including raises from the line
            // above when Prism toggles IsActive on tab switches.
            Observable
                .FromEventPattern(h => IsActiveChanged += h, h => IsActiveChanged -= h)
                .Subscribe(_ => RefreshIfNeeded())
                .DisposeWith(Disposal);

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);
            
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);

            TransactionSelectedCommand = ReactiveHelpers.CreateCommandFromTask<DrarinoTransaction>(
                ExecuteTransactionSelectedCommand, NoCommandsIsExecuting, Exceptions);

            RefreshTransactionsCommand = ReactiveHelpers.CreateResultCommandFromTask<PaymentTransactions>(
                ExecuteRefreshTransactionsCommand, NoCommandsIsExecuting, Exceptions);

            // When the result is null, as for guests, an empty sequence is diffed in and the cache
            // is cleared. Equality is judged only by TransactionNumber, which is also the key. So
            // an existing entry is kept as it was, and only new or missing numbers produce adds or
            // removes.
            RefreshTransactionsCommand
                .Subscribe(paymentTransactions =>
                {
                    _transactionsCache.EditDiff(paymentTransactions?.Transactions ?? Enumerable.Empty<Transaction>(),
                        (first, second) => first.TransactionNumber == second.TransactionNumber);
                })
                .DisposeWith(Disposal);

            // A zero or negative total, or a null result, gives Payable, and a positive total
            // gives Receivable. For example, a total of -12.50 gives Payable and a total of 40
            // gives Receivable.
            RefreshTransactionsCommand
                .Select(paymentTransactions => 
                {
                    if (paymentTransactions is null)
                        return PaymentMode.Payable;

                    return paymentTransactions.TotalBalance <= decimal.Zero ? PaymentMode.Payable : PaymentMode.Receivable;
                })
                .ToPropertyEx(this, vm => vm.TransactionMode)
                .DisposeWith(Disposal);
            
            // CombineLatest emits only after both inputs have a value. WhenAnyValue supplies the
            // currency at once, so the first refresh result is enough to produce a balance.
            // Math.Abs drops the sign, so a total of -12.50 is shown as 12.50. A null result
            // (guest) gives a null string.
            Observable
                .CombineLatest(whenCurrencyChanges, RefreshTransactionsCommand,
                    (currency, paymentTransactions) =>
                    {
                        return paymentTransactions is not null
                            ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat,
                                currency, Math.Abs(paymentTransactions.TotalBalance)))
                            : null;
                    })
                .ToPropertyEx(this, vm => vm.TotalBalance)
                .DisposeWith(Disposal);

            // When the total is zero or negative, the available amount is formatted as 0, whatever
            // AvailableBalance holds. Otherwise its absolute value is shown. For example, a total
            // of 40 with an available balance of -15 shows 15.
            Observable
                .CombineLatest(whenCurrencyChanges, RefreshTransactionsCommand,
                    (currency, paymentTransactions) =>
                    {
                        if (paymentTransactions is not null)
                        {
                            return paymentTransactions.TotalBalance <= decimal.Zero 
                                ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, currency, 0))
                                : NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, currency, Math.Abs(paymentTransactions.AvailableBalance)));
                        }
                        
                        return null;
                    })
                .ToPropertyEx(this, vm => vm.AvailableBalance)
                .DisposeWith(Disposal);

            // IsRefreshing is true only while RefreshTransactionsCommand runs.
            RefreshTransactionsCommand
                .IsExecuting
                .ToPropertyEx(this, vm => vm.IsRefreshing)
                .DisposeWith(Disposal);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(
                GoToRegistrationCommand.IsExecuting,
                GoToLoginCommand.IsExecuting,
                TransactionSelectedCommand.IsExecuting,
                RefreshTransactionsCommand.IsExecuting);
        }

        /// <summary>
        /// Skips the refresh while the tab is inactive, so switching away from the page does not
        /// fetch.
        /// </summary>
        private async void RefreshIfNeeded()
        {
            if (!IsActive)
                return;

            await RefreshTransactionsCommand.Execute();
        }

        private async Task ExecuteGoToRegistrationCommand()
        {
            await NavigationService.NavigateAsync("Identity_ContinueSignUpPage");
        }

        private async Task ExecuteGoToLoginCommand()
        {
            await NavigationService.NavigateAsync("Identity_Login", new NavigationParameters
            {
                { "HasBackButton", true }
            });
        }

        /// <summary>
        /// A null selection does nothing. A TransactionType other than the three cases also falls
        /// through without navigating.
        /// </summary>
        private async Task ExecuteTransactionSelectedCommand(DrarinoTransaction selectedTransaction)
        {
            if (selectedTransaction is null)
                return;

            switch (selectedTransaction.TransactionType)
            {
                case TransactionType.Invoice:
                    // Each details page receives the transaction number under the key
                    // "TransactionNumber", taken from nameof, so the receiving page must read that
                    // same key.
                    await NavigationService.NavigateAsync("Payment_DrarinoInvoiceTransactionDetails", new NavigationParameters
                    {
                        { nameof(Transaction.TransactionNumber), selectedTransaction.TransactionNumber }
                    });
                    break;
                
                case TransactionType.Payment:
                    await NavigationService.NavigateAsync("Payment_PaymentTransactionDetails", new NavigationParameters
                    {
                        { nameof(Transaction.TransactionNumber), selectedTransaction.TransactionNumber }
                    });
                    break;
                
                case TransactionType.CreditNote:
                    await NavigationService.NavigateAsync("Payment_CreditNoteTransactionDetails", new NavigationParameters
                    {
                        { nameof(Transaction.TransactionNumber), selectedTransaction.TransactionNumber }
                    });
                    break;
            }
        }

        /// <summary>
        /// Guests get default (null), which downstream clears the list, sets Payable and nulls both
        /// balance strings. A null response.Data has the same effect.
        /// </summary>
        private async Task<PaymentTransactions> ExecuteRefreshTransactionsCommand()
        {
            if (IsGuest)
                return default;
            
            var response = await _paymentService.GetTransactions();
            
            return response.Data;
        }

        /// <summary>
        /// UserRole is set before Currency, so IsGuest is already current when OnNavigatedTo
        /// triggers the first refresh.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            var settings = await _userSettingsManager.GetSettings();

            UserRole = settings.UserRole;

            // If the shared state has no country entry, or it is not a Country, Currency becomes
            // null and the balance strings are formatted with a null currency.
            var country = Singleton<StateManager>.Instance.GetItem(nameof(UserSettings.Country)) as Country;

            Currency = country?.CurrencyName;
        }

        /// <summary>
        /// Refreshes on every navigation to the page, whether or not the tab is active. The guest
        /// check inside the command still applies.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await RefreshTransactionsCommand.Execute();
            
            // Only when coming back to the page with a SelectedTab parameter is that tab selected,
            // and only after the refresh has finished.
            if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.TryGetValue("SelectedTab", out string selectedTab))
            {
                await NavigationService.SelectTabAsync(selectedTab);
            }
        }
        
        #region IActiveAware
        
        /// <summary>
        /// Prism sets IsActive on tab pages that implement IActiveAware. The constructor turns each
        /// change into an IsActiveChanged raise.
        /// </summary>
        [Reactive]
        public bool IsActive
        {
            get => _isActive;
            set => this.RaiseAndSetIfChanged(ref _isActive, value);
        }
        
        /// <summary>
        /// Raised from the constructor's IsActive subscription and listened to there to start
        /// RefreshIfNeeded.
        /// </summary>
        public event EventHandler IsActiveChanged;

        #endregion
    }
}
