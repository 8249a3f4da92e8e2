/*
 * Backs the owner earnings screen. LoadData fetches transactions from the payment service and
 * reads the country stored in the shared StateManager singleton to get its currency name. It then
 * turns the balances into culture-formatted strings and wraps each transaction in an
 * OwnerTransaction for the bound list. Failures go to ExceptionsHandler, and the refresh flag and
 * loading indicator are turned off whether or not the fetch succeeds. Picking a row runs
 * TransactionSelectedCommand and then clears the selection. The commands are built by handler
 * classes that receive this view model or its navigation service.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using Dalberex.Modules.Payment.ViewModels.Commands.Owner;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Owner
{
    public sealed class OwnerEarningsPageViewModel : PageViewModel
    {
        public readonly IPaymentService PaymentService;

        public OwnerEarningsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IPaymentService paymentService) : base(navigationService,
            pageDialogService)
        {
            PaymentService = paymentService;
        }

        /// <summary>
        /// Nothing here shows the loading indicator or sets the refresh flag. The finally block
        /// only turns both off, so the page is never left spinning after a success or a caught
        /// exception.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                var transactionsBaseResponse = await PaymentService.GetTransactions();
                var transactions = transactionsBaseResponse.Data;

                // The sign of the total is kept only here. For example, a total of -150 gives 0,
                // and a total of 0 or 150 gives 1. The value stays at its initial -1 until a load
                // gets this far.
                TransactionMode = transactions.TotalBalance < 0 ? 0 : 1;

                // If no Country is stored, Currency becomes null, and string.Format renders that
                // argument as an empty string.
                var country = Singleton<StateManager>.Instance.GetItem("Country") as Country;
                Currency = country?.CurrencyName;
                // The test uses TotalBalance, not AvailableBalance. A total of 0 or below always
                // shows 0. Otherwise the absolute available amount is shown, so a total of 200
                // with an available balance of -80 shows 80.
                AvailableBalance = transactions.TotalBalance <= decimal.Zero
                    ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, Currency, 0))
                    : NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, Currency, Math.Abs(transactions.AvailableBalance)));

                // The absolute value makes -150 and 150 render the same, which is why
                // TransactionMode is needed to tell them apart.
                TotalBalance = NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, Currency, Math.Abs(transactions.TotalBalance)));

                // A fresh collection is created on every load, so a refresh replaces the rows
                // instead of appending to the old ones.
                OwnerTransactions = new ObservableCollection<OwnerTransaction>();
                foreach (Transaction transaction in transactions?.Transactions)
                {
                    OwnerTransactions.Add(new OwnerTransaction(transaction));
                }
            }
            catch (Exception e)
            {
                ExceptionsHandler.Handle(e, NavigationService, PageDialogService);
            }
            finally
            {
                IsTransactionsListRefreshing = false;
                HideLoading();
            }
        }

        private ObservableCollection<OwnerTransaction> _ownerTransactions;

        public ObservableCollection<OwnerTransaction> OwnerTransactions
        {
            get => _ownerTransactions;
            set => SetProperty(ref _ownerTransactions, value);
        }

        private string _totalBalance;

        public string TotalBalance
        {
            get => _totalBalance;
            set => SetProperty(ref _totalBalance, value);
        }

        private string _availableBalance;

        public string AvailableBalance
        {
            get => _availableBalance;
            set => SetProperty(ref _availableBalance, value);
        }

        private string _currency;

        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        /// <summary>
        /// -1 means no load has set a mode yet, since LoadData only ever assigns 0 or 1.
        /// </summary>
        private int _transactionMode = -1;

        public int TransactionMode
        {
            get => _transactionMode;
            set => SetProperty(ref _transactionMode, value);
        }

        private OwnerTransaction _selectedTransaction;

        public OwnerTransaction SelectedTransaction
        {
            get => _selectedTransaction;
            // The callback runs only when the value actually changes. For a non-null row, it runs
            // the command and then sets the property back to null. That nested call changes the
            // value again, but its callback does nothing, and it lets the same row be tapped
            // again. The list is disabled around the whole sequence.
            set
            {
                IsListViewEnabled = false;
                SetProperty(ref _selectedTransaction, value, () =>
                {
                    if (value != null)
                    {
                        TransactionSelectedCommand?.Execute();
                        SelectedTransaction = null;
                    }
                });
                IsListViewEnabled = true;
            }
        }

        private bool _isTransactionsListRefreshing;

        public bool IsTransactionsListRefreshing
        {
            get => _isTransactionsListRefreshing;
            set => SetProperty(ref _isTransactionsListRefreshing, value);
        }

        private bool _isListViewEnabled = true;

        public bool IsListViewEnabled
        {
            get => _isListViewEnabled;
            set => SetProperty(ref _isListViewEnabled, value);
        }

        #region Commands

        /// <summary>
        /// Each of these expression-bodied properties builds a new handler and command every time
        /// it is read, including each time the SelectedTransaction setter calls
        /// TransactionSelectedCommand.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand TransactionSelectedCommand => new OwnerTransactionSelectedCommandHandler(this).Subscribe();
        public DelegateCommand RefreshTransactionsCommand => new RefreshOwnerTransactionsCommandHandler(this).Subscribe();
        public DelegateCommand ExpectedEarningCommand => new NavigationCommandHandler(NavigationService).OpenPage("Payment_OwnerExpectedEarnings", null);

        #endregion

        /// <summary>
        /// Navigation parameters are ignored, and nothing is loaded here.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            return Task.FromResult(0);
        }
    }
}
