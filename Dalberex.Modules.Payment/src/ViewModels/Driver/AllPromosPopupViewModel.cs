/*
 * Loads the current user's promos into a keyed cache and shows them in a popup as a bound list of
 * card view models, filtered by the selected tab. InitializeAsync reads the user role from
 * settings, which sets DomainUserRole, and then fetches the promos. Each fetch result replaces the
 * whole cache. A tab change, from OnNavigatedTo or from the tab command, runs the filter again and
 * rebuilds the bound list on the main thread. Both commands share NoCommandsIsExecuting as their
 * gate, and their errors go to the exception handler. Opening a promo closes the popup before it
 * navigates to the details page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Abstractions.Base.Reactive;
using Core.FE.XAM.ViewModels.Reactive;
using DynamicData;
using DynamicData.Binding;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Payment.Enums.Promos;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using EnumsNET;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using DomainUserRole = Dalberex.Common.Enums.DomainUserRole;
using UserRole = Dalberex.Common.Enums.UserRole;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class AllPromosPopupViewModel : ReactivePageViewModel
    {
        #region Constants

        /// <summary>
        /// The command accepts only 0 to 3 as tab values. -1 means no tab is selected, and the
        /// filter treats it like the All tab.
        /// </summary>
        private const int UnselectedTabIndex = -1;
        private const int AllTabIndex = 0;
        private const int ValidToUseTabIndex = 1;
        private const int UsedTabIndex = 2;
        private const int ExpiredTabIndex = 3;

        #endregion

        #region Private Members

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IPaymentService _paymentService;
        /// <summary>
        /// Each promo is keyed by its Id, so a later promo with the same Id replaces the earlier
        /// one. A promo with a null Id gets key 0.
        /// </summary>
        private readonly SourceCache<Promo, int> _promosCache;
        /// <summary>
        /// This is set once by Bind in the constructor and is the UI-facing output of the cache
        /// pipeline.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PromoCardViewModel> _selectedPromos;

        #endregion

        #region Properties

        /// <summary>
        /// InitializeAsync sets this from the user settings, and DomainUserRole is derived from it.
        /// </summary>
        [Reactive]
        public UserRole? UserRole { get; set; }

        /// <summary>
        /// Driver and DriverProxy map to Driver. Null and every other role map to None.
        /// </summary>
        [ObservableAsProperty]
        public DomainUserRole DomainUserRole { get; }

        /// <summary>
        /// Every change makes the cache pipeline filter its contents again.
        /// </summary>
        [Reactive]
        public int AllPromosSelectedTab { get; set; }

        public ReadOnlyObservableCollection<PromoCardViewModel> SelectedPromos => _selectedPromos;

        #endregion

        #region Relay Commands

        public ReactiveCommand<string, Unit> SelectedTabInAllPromosCommand { get; }

        public ReactiveCommand<PromoCardViewModel, Unit> OpenPromoDetailsCommand { get; }

        #endregion

        #region Constructor

        public AllPromosPopupViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IPaymentService paymentService)
            : base(navigationService, cultureManager)
        {
            _promosCache = new SourceCache<Promo, int>(promo => promo.Id ?? default);
            _exceptionHandler = exceptionHandler;
            _userSettingsManager = userSettingsManager;
            _paymentService = paymentService;

            // This is set before the predicate observable is built, so the first filter it emits
            // shows every promo.
            AllPromosSelectedTab = UnselectedTabIndex;

            this.WhenAnyValue(vm => vm.UserRole)
                .Select(
                    userRole => userRole is null
                        ? DomainUserRole.None
                        : userRole switch
                        {
                            Dalberex.Common.Enums.UserRole.Driver => DomainUserRole.Driver,
                            Dalberex.Common.Enums.UserRole.None => DomainUserRole.None,
                            Dalberex.Common.Enums.UserRole.Guest => DomainUserRole.None,
                            Dalberex.Common.Enums.UserRole.DriverProxy => DomainUserRole.Driver,
                            _ => DomainUserRole.None
                        })
                .ToPropertyEx(this, vm => vm.DomainUserRole)
                .DisposeWith(Disposal);

            // Maps the selected tab to a row filter; DynamicData re-runs the filter over the whole
            // cache each time the tab changes. PartiallyConsumed passes both the valid-to-use and
            // used filters, so one promo can show on both tabs. Unselected (-1) and any other
            // value show everything.
            var promosPredicate =
                this.WhenAnyValue(vm => vm.AllPromosSelectedTab)
                    .Select(
                        selectedTab => selectedTab switch
                        {
                            AllTabIndex => (Func<Promo, bool>) (_ => true),
                            ValidToUseTabIndex => promo => promo.Status is (int) PromoStatus.Pending or (int) PromoStatus.PartiallyConsumed,
                            UsedTabIndex => promo => promo.Status is (int) PromoStatus.PartiallyConsumed or (int) PromoStatus.Consumed,
                            ExpiredTabIndex => promo => promo.Status is (int) PromoStatus.Cancelled or (int) PromoStatus.Expired,
                            _ => _ => true
                        });

            // Filter uses the observable predicate. Transform builds a new card for each promo
            // that is added or updated. ObserveOn moves the change sets to the main thread before
            // Bind, because the bound collection feeds the UI. DisposeMany disposes cards as they
            // leave the list, when they are disposable.
            _promosCache.Connect()
                .Filter(promosPredicate)
                .Transform(promo => MapPromoModelToPromoCardViewModel(promo))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _selectedPromos)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // Errors that reach Exceptions are passed to the injected handler rather than left
            // unobserved.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // The tab value arrives as a string and is validated inside the execute method, not
            // here.
            SelectedTabInAllPromosCommand = ReactiveHelpers.CreateCommandFromTask<string>(
                ExecuteSelectedTabInAllPromosCommand,
                NoCommandsIsExecuting,
                Exceptions);

            OpenPromoDetailsCommand = ReactiveHelpers.CreateCommandFromTask<PromoCardViewModel>(
                ExecuteOpenPromoDetailsCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // IsBusy follows the same observable that gates the commands, so the page shows busy
            // while either command runs.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands();
        }

        #endregion

        #region Relay Command

        private async Task ExecuteSelectedTabInAllPromosCommand(string tabIndex)
        {
            // If the cache is empty, a tab tap first fetches again. This covers an initial load
            // that returned nothing or failed.
            if (_promosCache.Count is 0)
            {
                await RefreshPromoList();
            }

            // Examples: "2" selects the Used tab. "7", "abc", an empty string or null all fall
            // back to -1, which shows every promo.
            if (!string.IsNullOrWhiteSpace(tabIndex) &&
                int.TryParse(tabIndex, out int selectedTab) &&
                selectedTab is >= AllTabIndex and <= ExpiredTabIndex)
            {
                AllPromosSelectedTab = selectedTab;
            }
            else
            {
                AllPromosSelectedTab = UnselectedTabIndex;
            }
        }

        private async Task ExecuteOpenPromoDetailsCommand(PromoCardViewModel promo)
        {
            // The popup is closed first so that the details page is pushed from the page beneath
            // it. The card view model itself is passed under the "SelectedPromo" key.
            await NavigationService.GoBackAsync();

            await NavigationService.NavigateAsync(
                "Payment_PromoDetails",
                new NavigationParameters
                {
                    {
                        "SelectedPromo",
                        promo
                    }
                });
        }

        #endregion

        #region Init Methods

        private async Task RefreshPromoList()
        {
            // DomainUserRole is read when this runs, so UserRole must already be set.
            // InitializeAsync sets it before calling this method.
            var promoListObservable = CreatePromoListObservable(DomainUserRole);

            // This subscription writes results into the cache on the main thread. Its empty error
            // handler keeps a failure from being raised inside the subscription, and the await
            // below still hands that failure to the caller.
            promoListObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(AddOrUpdatePromosFromResponse, _ => { });

            await promoListObservable;
        }

        #endregion

        #region INavigated Inherited Methods

        /// <summary>
        /// Initializes data in here.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs first. The role is then read from settings, because the
            // fetch that follows depends on DomainUserRole.
            await base.InitializeAsync(parameters);

            var settings = await _userSettingsManager.GetSettings();
            UserRole = settings.UserRole;

            await RefreshPromoList();
        }

        /// <summary>
        /// Defines any logic that should happen when coming to the page.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // This runs each time the page appears and replaces the initial -1 with the All tab.
            // The filter still shows every promo, but the tab reads as selected.
            AllPromosSelectedTab = AllTabIndex;
        }

        #endregion

        #region Mapping Methods

        /// <summary>
        /// Title and description use the Arabic fields when the current culture is right-to-left,
        /// otherwise the English ones. Status, category and type are stored as numbers. Each is
        /// parsed by its underlying value, and a null or unknown value becomes None. IsOneUserUse
        /// defaults to true and UsageTimes to 0 when missing.
        /// </summary>
        private PromoCardViewModel MapPromoModelToPromoCardViewModel(Promo promo)
        {
            var promoCard = new PromoCardViewModel
            {
                Title = CultureManager.CurrentCulture.TextInfo.IsRightToLeft ? promo.TitleAr : promo.TitleEn,
                Description = CultureManager.CurrentCulture.TextInfo.IsRightToLeft ? promo.DescriptionAr : promo.DescriptionEn,
                Status = promo.Status is not null && EnumsNET.Enums.TryParse(promo.Status.Value.ToString(CultureInfo.InvariantCulture), false, out PromoStatus status, EnumFormat.UnderlyingValue)
                    ? status
                    : PromoStatus.None,
                ExpiryDate = new DateTimeHandler(promo.EndDate).Date,
                IsOneUserUse = promo.IsOneUserUse ?? true,
                UsageTimes = promo.UsageTimes ?? 0,
                PromoCodeCategory = promo.Category is not null && EnumsNET.Enums.TryParse(promo.Category.Value.ToString(CultureInfo.InvariantCulture), false, out PromoCodeCategory category, EnumFormat.UnderlyingValue)
                    ? category
                    : PromoCodeCategory.None,
                PromoCodeType = promo.PromoCodeTypeId is not null && EnumsNET.Enums.TryParse(promo.PromoCodeTypeId.Value.ToString(CultureInfo.InvariantCulture), false, out PromoCodeType promoCodeType, EnumFormat.UnderlyingValue)
                    ? promoCodeType
                    : PromoCodeType.None,
                RewardAmount = promo.AllAmounts?.DefaultIfEmpty().Max() ?? 0,
                ImageUrl = ImageManager.GetImageUri(promo.Icon)?.OriginalString ?? string.Empty,
                MaximumAmountOfPromo = promo.MaximumAmountOfPromo,
                AmountDetails = promo.AmountDetails,
                Code = promo.UserCode
            };

            // This chain overwrites the RewardAmount set in the initializer. Order of precedence:
            // a non-empty AllAmounts, then the largest AmountDetails amount (null entries count as 0), then
            // MaximumAmountOfPromo parsed as a decimal, else 0. For example, AmountDetails amounts
            // of 5 and 12 with no AllAmounts give 12.
            if (promo.AllAmounts is not null && promo.AllAmounts.Any())
            {
                // An empty AllAmounts falls through to the next source.
                promoCard.RewardAmount = promo.AllAmounts.Max();
            }
            else if (promo.AmountDetails is { Length: > 0 })
            {
                // This takes the largest amount in the array. For example, amounts of null, 3 and
                // 8 give 8.
                promoCard.RewardAmount = promo.AmountDetails.Max(promoAmountDetail => promoAmountDetail?.Amount ?? 0);
            }
            else if (decimal.TryParse(promo.MaximumAmountOfPromo, out decimal maximumAmount))
            {
                // decimal.TryParse reads the string with the current culture's number format.
                promoCard.RewardAmount = maximumAmount;
            }
            else
            {
                promoCard.RewardAmount = 0;
            }

            // A PromoCodeType outside these four, including None from a failed parse, is shown as
            // a fixed reward.
            promoCard.RewardType = promoCard.PromoCodeType switch
            {
                PromoCodeType.FixedAmount => RewardType.Fixed,
                PromoCodeType.FixedAmountDuration => RewardType.UpTo,
                PromoCodeType.Percentage => RewardType.UpTo,
                PromoCodeType.FreeDays => RewardType.Fixed,
                _ => RewardType.Fixed
            };

            return promoCard;
        }

        #endregion

        #region Promos List Methods

        /// <summary>
        /// The cache is cleared before EditDiff, so every promo in the response is added again and
        /// each card is rebuilt. A null list leaves the cache empty. EditDiff matches items by Id.
        /// </summary>
        private void AddOrUpdatePromosFromResponse(List<Promo> promoList)
        {
            _promosCache.Clear();

            _promosCache.EditDiff(
                promoList ?? Enumerable.Empty<Promo>(),
                (first, second) => first.Id == second.Id);
        }

        #endregion
    }
}
