/*
 * Drives the pricing and trip-preferences step for a vehicle. It sets up the daily-rate slider,
 * the notice period, the minimum and maximum trip lengths and the blocked start and end times.
 * OnNavigation reads the vehicle configuration and picks a PricingPageMode from the navigation
 * parameters. It then runs three stages in a fixed order: LoadDataAdd or LoadData fetch price
 * ranges and set the slider bounds, InitializeData builds the lookup lists, and SetUserData
 * selects entries in those lists from stored preferences. The stages share this view model's
 * fields, so each stage depends on the one before it. OnPropertyChanged re-raises the computed
 * display texts whenever one of their inputs changes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands.Pricing;
using EnumsNET;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfCalendar.XForms;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    /// <summary>
    /// Its fields are internal rather than private, so other types in the assembly can read them,
    /// including the pricing command handler that receives this instance.
    /// </summary>
    public sealed class PricingPageViewModel : PageViewModel
    {
        #region Constants

        /// <summary>
        /// One entry per quarter hour of a day: PopulateBlockTimes creates offsets i * 15 minutes
        /// for i from 0 to 95, which gives 00:00 to 23:45.
        /// </summary>
        private const int BlockedTimesCount = 96;
        private const int DefaultUpperBoundTripDurationForShortTripsInDays = 5;
        private const double DefaultShortTripsExtraPercentage = .5;

        #endregion
        
        #region Members
        
        internal readonly IUserSettingsManager UserSettingsManager;
        internal readonly IConfigurationsManager ConfigurationsManager;
        internal readonly IVehicleService VehicleService;
        private readonly IPaymentService _paymentService;

        /// <summary>
        /// This single instance is the first entry of both blocked-time lists and the fallback
        /// selection, so a reset or unmatched time always selects an item that is actually in the
        /// list.
        /// </summary>
        internal readonly TimeLookup NotSetTimeLookup = new TimeLookup("-", "-");

        private bool _isUserEditing;
        private PricingPageMode _formMode;
        /// <summary>
        /// Each pair holds a code such as "3d" and a count in its own unit (days, weeks or months);
        /// AddPeriodsToLists fills them.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> _dayPeriods = new();
        private readonly List<KeyValuePair<string, int>> _weekPeriods = new();
        private readonly List<KeyValuePair<string, int>> _monthPeriods = new();
        /// <summary>
        /// Same shape as the lists above, but limited to 1 through
        /// UpperBoundTripDurationForBonusInDays; rebuilt only when the short-trip bonus is enabled.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> _dayPeriodsForShortTrips = new();
        private readonly List<KeyValuePair<string, int>> _weekPeriodsForShortTrips = new();
        private readonly List<KeyValuePair<string, int>> _monthPeriodsForShortTrips = new();
        /// <summary>
        /// Flattened lookups whose NumOfDays counts a week as 7 days and a month as 30 days; the
        /// minimum and maximum pickers get copies of these.
        /// </summary>
        private readonly List<TripDurationLookup> _allTripPeriodsForBonus = new();
        private readonly List<TripDurationLookup> _allTripPeriods = new();
        /// <summary>
        /// Capacity is preset to the fixed number of quarter-hour slots that PopulateBlockTimes
        /// adds.
        /// </summary>
        private readonly List<TimeSpan> _allBlockTimes = new(BlockedTimesCount);
        private ObservableCollection<BaseLookup>? _noticePeriodItems;
        private ObservableCollection<TripDurationLookup>? _minimumTripPeriods;
        private TripDurationLookup? _minimumTripPeriodSelectedItem;
        private ObservableCollection<TripDurationLookup>? _maximumTripPeriods;
        private TripDurationLookup? _maximumTripPeriodSelectedItem;
        private TimeLookup? _blockedStartTimeSelectedItem;
        private ObservableCollection<TimeLookup>? _blockedStartTimes;
        private TimeLookup? _blockedEndTimeSelectedItem;
        private ObservableCollection<TimeLookup>? _blockedEndTimes;
        private bool _isBonusForShortTripsEnabled;
        private int _upperBoundTripDurationForBonusInDays;
        private double _bonusExtraPercentage;
        /// <summary>
        /// -1 means nothing is selected; the property setter turns it into an empty
        /// SelectedNoticePeriod value, which the required validation rejects.
        /// </summary>
        private int _noticePeriodSelectedIndex = -1;
        /// <summary>
        /// These wrappers hold the code of the current picker selection; the selected-item setters
        /// keep them in step, and the validation commands check them.
        /// </summary>
        private ValidatableObject<string?> _selectedNoticePeriod = new();
        private ValidatableObject<string?> _selectedMinimumTripPeriod = new();
        private ValidatableObject<string?> _selectedMaximumTripPeriod = new();
        private ValidatableObject<string?> _selectedBlockedStartTime = new();
        private ValidatableObject<string?> _selectedBlockedEndTime = new();
        private MinNumOfDaysOptions _minOptionSelected;
        private double _minSliderValue;
        private double _minUnBoostedSliderValue;
        /// <summary>
        /// The maximums start at 1 while the minimums start at 0, so the slider range is not empty
        /// before any price data loads.
        /// </summary>
        private double _maxSliderValue = 1;
        private double _maxUnBoostedSliderValue = 1;
        private double _sliderValue;
        private bool _isPricingAvailable;
        private bool _isPriceBoosted;
        private PriceConfigurationType? _priceChangeType;
        private DateTime _seasonStartDate;
        private DateTime _seasonEndDate;
        private string? _currency;
        private double _minDiscountDailyRate;
        private double _weeklyDiscountPercent;
        private double _fortnightlyDiscountPercent;
        private double _monthlyDiscountPercent;
        private double _maintenanceFeesValue;
        private ICommand? _goBackCommand;
        private ICommand? _minOptionSelectedCommand;
        private ICommand? _updateVehiclePricingCommand;

        /// <summary>
        /// Set by TrySetAddVehicle in New mode only; the New branches of the SetUser methods read
        /// its TripPreferences first.
        /// </summary>
        internal Models.AddVehicle.AddVehicle AddVehicle;
        /// <summary>
        /// Assigned in LoadDataAdd when a recommended price comes back with a non-zero market sale
        /// price.
        /// </summary>
        internal RecommendedPrice Price;
        /// <summary>
        /// Filled by TrySetTripPreferences in every mode except New and None; LoadData reads its
        /// VehicleCode with a null-forgiving operator.
        /// </summary>
        internal TripPreferences? TripPreferences;
        /// <summary>
        /// Received only in Rejection mode, through TrySetRejectionParameters.
        /// </summary>
        internal Func<bool, Task>? OnSubmitAction;

        #endregion

        #region Properties

        public bool IsUserEditing
        {
            get => _isUserEditing;
            set => SetProperty(ref _isUserEditing, value);
        }

        public PricingPageMode FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode, value);
        }

        public ObservableCollection<BaseLookup>? NoticePeriodItems
        {
            get => _noticePeriodItems;
            set => SetProperty(ref _noticePeriodItems, value);
        }

        public int NoticePeriodSelectedIndex
        {
            get => _noticePeriodSelectedIndex;
            // Prism runs the callback only when the index really changes. The index is cast
            // directly to NoticePeriodType, so the order of NoticePeriodItems must follow that
            // enum's numeric values.
            set => SetProperty(ref _noticePeriodSelectedIndex, value, () =>
            {
                SelectedNoticePeriod.Value = value <= -1
                    ? string.Empty
                    : EnumsNET.Enums.AsString((NoticePeriodType) value, EnumFormat.Description)!;
            });
        }

        public ValidatableObject<string?> SelectedNoticePeriod
        {
            get => _selectedNoticePeriod;
            set => SetProperty(ref _selectedNoticePeriod, value);
        }

        public ObservableCollection<TripDurationLookup>? MinimumTripPeriods
        {
            get => _minimumTripPeriods;
            set => SetProperty(ref _minimumTripPeriods, value);
        }

        public TripDurationLookup? MinimumTripPeriodSelectedItem
        {
            get => _minimumTripPeriodSelectedItem;
            // Mirrors the chosen lookup's Code into the validatable value; a null selection clears
            // it.
            set => SetProperty(ref _minimumTripPeriodSelectedItem, value, () =>
            {
                SelectedMinimumTripPeriod.Value = value?.Code;
            });
        }

        public ValidatableObject<string?> SelectedMinimumTripPeriod
        {
            get => _selectedMinimumTripPeriod;
            set => SetProperty(ref _selectedMinimumTripPeriod, value);
        }

        public ObservableCollection<TripDurationLookup>? MaximumTripPeriods
        {
            get => _maximumTripPeriods;
            set => SetProperty(ref _maximumTripPeriods, value);
        }

        public TripDurationLookup? MaximumTripPeriodSelectedItem
        {
            get => _maximumTripPeriodSelectedItem;
            set => SetProperty(ref _maximumTripPeriodSelectedItem, value, () =>
            {
                SelectedMaximumTripPeriod.Value = value?.Code;
            });
        }

        public ValidatableObject<string?> SelectedMaximumTripPeriod
        {
            get => _selectedMaximumTripPeriod;
            set => SetProperty(ref _selectedMaximumTripPeriod, value);
        }

        public ObservableCollection<TimeLookup>? BlockedStartTimes
        {
            get => _blockedStartTimes;
            set => SetProperty(ref _blockedStartTimes, value);
        }

        /// <summary>
        /// As with the trip pickers, the selected time's Code (its tick count as text) feeds the
        /// validatable value; NotSetTimeLookup gives its own "-" code.
        /// </summary>
        public TimeLookup? BlockedStartTimeSelectedItem
        {
            get => _blockedStartTimeSelectedItem;
            set => SetProperty(ref _blockedStartTimeSelectedItem, value, () => { SelectedBlockedStartTime.Value = value?.Code; });
        }

        public ValidatableObject<string?> SelectedBlockedStartTime
        {
            get => _selectedBlockedStartTime;
            set => SetProperty(ref _selectedBlockedStartTime, value);
        }

        public ObservableCollection<TimeLookup>? BlockedEndTimes
        {
            get => _blockedEndTimes;
            set => SetProperty(ref _blockedEndTimes, value);
        }

        public TimeLookup? BlockedEndTimeSelectedItem
        {
            get => _blockedEndTimeSelectedItem;
            set => SetProperty(ref _blockedEndTimeSelectedItem, value, () => { SelectedBlockedEndTime.Value = value?.Code; });
        }

        public bool IsBonusForShortTripsEnabled
        {
            get => _isBonusForShortTripsEnabled;
            set => SetProperty(ref _isBonusForShortTripsEnabled, value);
        }

        public int UpperBoundTripDurationForBonusInDays
        {
            get => _upperBoundTripDurationForBonusInDays;
            set => SetProperty(ref _upperBoundTripDurationForBonusInDays, value);
        }

        /// <summary>
        /// Checked arithmetic throws OverflowException if the upper bound is int.MaxValue. Example:
        /// an upper bound of 3 gives 4, so the general minimum-trip list then starts at 4 days.
        /// </summary>
        public int LowerBoundTripDurationForNonBonusInDays => checked(UpperBoundTripDurationForBonusInDays + 1);

        public double BonusExtraPercentage
        {
            get => _bonusExtraPercentage;
            set => SetProperty(ref _bonusExtraPercentage, value);
        }

        public ValidatableObject<string?> SelectedBlockedEndTime
        {
            get => _selectedBlockedEndTime;
            set => SetProperty(ref _selectedBlockedEndTime, value);
        }

        /// <summary>
        /// Changing the option rebuilds MinimumTripPeriods and then reselects within the new list.
        /// SetUserMinimumTripPeriod assigns this property again with the same value, so Prism's
        /// equality check stops the setter from recursing.
        /// </summary>
        public MinNumOfDaysOptions MinOptionSelected
        {
            get => _minOptionSelected;
            set => SetProperty(ref _minOptionSelected, value, () =>
            {
                PopulateMinimumTripPeriods();
                SetUserMinimumTripPeriod(value);
                RaisePropertyChanged(nameof(IsMinTripPeriodActive));
            });
        }

        /// <summary>
        /// False only when the bonus is on, WithBonus is chosen and the bonus bound is 1. In that
        /// case the bonus list holds a single "1 day" entry: AddPeriodsToLists(1, 1) yields 1d, and
        /// neither 7 nor 30 is within the bound.
        /// </summary>
        public bool IsMinTripPeriodActive => !IsBonusForShortTripsEnabled || MinOptionSelected != MinNumOfDaysOptions.WithBonus ||
                                             UpperBoundTripDurationForBonusInDays != 1;

        public double MinSliderValue
        {
            get => _minSliderValue;
            set => SetProperty(ref _minSliderValue, value);
        }

        public double MinUnBoostedSliderValue
        {
            get => _minUnBoostedSliderValue;
            set => SetProperty(ref _minUnBoostedSliderValue, value);
        }

        public double MaxSliderValue
        {
            get => _maxSliderValue;
            set => SetProperty(ref _maxSliderValue, value);
        }

        public double MaxUnBoostedSliderValue
        {
            get => _maxUnBoostedSliderValue;
            set => SetProperty(ref _maxUnBoostedSliderValue, value);
        }

        public double SliderValue
        {
            get => _sliderValue;
            set => SetProperty(ref _sliderValue, value);
        }

        public bool IsPricingAvailable
        {
            get => _isPricingAvailable;
            set => SetProperty(ref _isPricingAvailable, value);
        }

        public bool IsPriceBoosted
        {
            get => _isPriceBoosted;
            set => SetProperty(ref _isPriceBoosted, value);
        }

        public PriceConfigurationType? PriceChangeType
        {
            get => _priceChangeType;
            set => SetProperty(ref _priceChangeType, value);
        }

        public DateTime SeasonStartDate
        {
            get => _seasonStartDate;
            set => SetProperty(ref _seasonStartDate, value);
        }

        public DateTime SeasonEndDate
        {
            get => _seasonEndDate;
            set => SetProperty(ref _seasonEndDate, value);
        }

        public string? Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        public double MinDiscountDailyRate
        {
            get => _minDiscountDailyRate;
            set => SetProperty(ref _minDiscountDailyRate, value);
        }

        public double WeeklyDiscountPercent
        {
            get => _weeklyDiscountPercent;
            set => SetProperty(ref _weeklyDiscountPercent, value);
        }

        public double FortnightlyDiscountPercent
        {
            get => _fortnightlyDiscountPercent;
            set => SetProperty(ref _fortnightlyDiscountPercent, value);
        }

        public double MonthlyDiscountPercent
        {
            get => _monthlyDiscountPercent;
            set => SetProperty(ref _monthlyDiscountPercent, value);
        }

        public double MaintenanceFeesValue
        {
            get => _maintenanceFeesValue;
            set => SetProperty(ref _maintenanceFeesValue, value);
        }

        /// <summary>
        /// A blank currency is swapped for an empty string so that the format never receives a
        /// whitespace-only or null currency name.
        /// </summary>
        public string? MinCurrencyPerDay => string.Format(AppResource.currencyPerDay, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, MinSliderValue).ConvertToCurrentCulture();
        public string? MaxCurrencyPerDay => string.Format(AppResource.currencyPerDay, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, MaxSliderValue).ConvertToCurrentCulture();

        /// <summary>
        /// Fourteen days at the slider rate; the fortnightly discount, held as a fraction, applies
        /// only at or above MinDiscountDailyRate. Example: rate 50, discount 0.1, minimum 40 gives
        /// 700 × 0.9 = 630; with a minimum of 60 it stays 700.
        /// </summary>
        public string? SelectedFortnightlyDiscountPricingRange
        {
            get
            {
                double selectedPricingRange = SliderValue * 14;

                if (SliderValue >= MinDiscountDailyRate)
                {
                    selectedPricingRange = selectedPricingRange * (1 - FortnightlyDiscountPercent);
                }

                return string.Format(AppResource.currencyBalanceFormat, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, selectedPricingRange).ConvertToCurrentCulture();
            }
        }

        /// <summary>
        /// Seven days at the slider rate, discounted by WeeklyDiscountPercent only when the rate
        /// reaches MinDiscountDailyRate, the same rule as the fortnightly figure.
        /// </summary>
        public string? SelectedWeeklyDiscountPricingRange
        {
            get
            {
                double selectedPricingRange = SliderValue * 7;

                if (SliderValue >= MinDiscountDailyRate)
                {
                    selectedPricingRange = selectedPricingRange * (1 - WeeklyDiscountPercent);
                }

                return string.Format(AppResource.currencyBalanceFormat, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, selectedPricingRange).ConvertToCurrentCulture();
            }
        }

        /// <summary>
        /// Thirty days at the slider rate, discounted by MonthlyDiscountPercent only when the rate
        /// reaches MinDiscountDailyRate.
        /// </summary>
        public string? SelectedMonthlyDiscountPricingRange
        {
            get
            {
                double selectedPricingRange = SliderValue * 30;

                if (SliderValue >= MinDiscountDailyRate)
                {
                    selectedPricingRange = selectedPricingRange * (1 - MonthlyDiscountPercent);
                }

                return string.Format(AppResource.currencyBalanceFormat, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, selectedPricingRange).ConvertToCurrentCulture();
            }
        }


        public string? SelectedPricingRange => string.Format(AppResource.currencyPerDay, string.IsNullOrWhiteSpace(Currency) ? string.Empty : Currency, SliderValue).ConvertToCurrentCulture();

        /// <summary>
        /// Passes the raw weekly and monthly discount values to the RentalDays resource format; it
        /// is refreshed when either one changes.
        /// </summary>
        public string? Discount => string.Format(AppResource.RentalDays, WeeklyDiscountPercent, MonthlyDiscountPercent);

        /// <summary>
        /// Set from the "VehicleCode" parameter in Rejection mode; LoadData uses it when
        /// TripPreferences carries no vehicle code.
        /// </summary>
        public string? BookingVehicleCode { get; set; }

        public bool IsPageSubmitted { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Built once and cached in the backing field.
        /// </summary>
        public ICommand GoBackCommand => _goBackCommand ??= new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// A new validation command is created on every read, bound to whichever
        /// SelectedNoticePeriod instance is current at that moment.
        /// </summary>
        public ICommand ValidateNoticePeriodCommand => new RequiredValidationCommand<string?>(SelectedNoticePeriod, AppResource.noticePeriodRequired);

        public ICommand ValidateMinimumTripPeriodCommand => new RequiredValidationCommand<string?>(SelectedMinimumTripPeriod, Core.FE.XAM.Resources.AppResource.isRequired);

        /// <summary>
        /// A null command parameter falls back to WithBonus.
        /// </summary>
        public ICommand MinOptionSelectedCommand => _minOptionSelectedCommand ??= new DelegateCommand<MinNumOfDaysOptions?>(optionSelected => { MinOptionSelected = optionSelected ?? MinNumOfDaysOptions.WithBonus; });

        /// <summary>
        /// Created lazily; the handler gets this view model, and its Subscribe result is cached as
        /// the command.
        /// </summary>
        public ICommand UpdateVehiclePricingCommand => _updateVehiclePricingCommand ??= new UpdateVehiclePricingCommandHandler(this).Subscribe();
        
        /// <summary>
        /// Navigates with an absolute route to the owner home page, which in Prism replaces the
        /// navigation stack.
        /// </summary>
        public ICommand FinishLaterCommand { get; }

        #endregion

        /// <summary>
        /// Short-trip bonus and pricing availability start enabled; OnNavigation then overwrites
        /// the bonus flag from configuration, and the load methods may turn pricing off.
        /// </summary>
        public PricingPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IVehicleService vehicleService, ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager, IConfigurationsManager configurationsManager, IPaymentService paymentService) 
            : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            UserSettingsManager = userSettingsManager;
            ConfigurationsManager = configurationsManager;
            _paymentService = paymentService;
            IsPricingAvailable = true;
            FinishLaterCommand = new DelegateCommand(async () => { await FinishLater(); });
            IsBonusForShortTripsEnabled = true;
        }

        #region InitializeData

        /// <summary>
        /// Builds entries from the minimum up to the upper limit in three units. Days go up to 6,
        /// weeks up to 3 and months up to 12, each tier only when the minimum is small enough.
        /// Example: minimum 4 with limit 365 gives 4d–6d, 1w–3w and 1m–12m; minimum 10 skips days
        /// and gives 2w, 3w and 1m–12m.
        /// </summary>
        private static void AddPeriodsToLists(int minimumTripDurationInDays, int upperLimitMinimumTripDurationInDays, 
            List<KeyValuePair<string, int>> dayPeriods, List<KeyValuePair<string, int>> weekPeriods, List<KeyValuePair<string, int>> monthPeriods)
        {
            // Note that 30 days and especially 7 days are used instead of "one month" and "one week" to make up for the difference between the normal number of days and 
            // the relative month or week (the difference can be up to 3 days per time unit).
            
            if (minimumTripDurationInDays <= 7)
            {
                // Days stop at 6, so 7 days is offered only as "1 week".
                for (int i = minimumTripDurationInDays; i <= upperLimitMinimumTripDurationInDays && i <= 6; i++)
                {
                    dayPeriods.Add(new KeyValuePair<string, int>($"{i}d", i));
                }
            }
            
                
            if (minimumTripDurationInDays <= 21)
            {
                // Rounding up keeps the first week entry at or above the minimum: a 10-day minimum
                // starts at 2 weeks (14 days), not 1.
                for (int i = (int)Math.Ceiling((double)minimumTripDurationInDays / 7); (i * 7) <= upperLimitMinimumTripDurationInDays && i <= 3; i++)
                {
                    weekPeriods.Add(new KeyValuePair<string, int>($"{i}w", i));
                }
            }

            if (minimumTripDurationInDays <= 360)
            {
                // Months use the same rounding up; the i * 30 bound with a 365 limit stops at 12
                // months (360 days).
                for (int i = (int)Math.Ceiling((double)minimumTripDurationInDays / 30); (i * 30) <= upperLimitMinimumTripDurationInDays && i <= 12; i++)
                {
                    monthPeriods.Add(new KeyValuePair<string, int>($"{i}m", i));
                }
            }
        }

        private async Task FinishLater()
        {
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }
        
        /// <summary>
        /// Loads price data for an existing vehicle in the edit-style modes. The seasonal price
        /// request starts before the vehicles are fetched, so the two overlap. The tier minimum
        /// rate is requested once the vehicle is known. Pricing is switched off when the vehicle
        /// has no make or model, or when the price range is null or invalid; the slider then keeps
        /// its defaults.
        /// </summary>
        private async Task LoadData()
        {
            SetCurrencyFromStateManager();
            
            var getSeasonalPricesAsync = _paymentService.GetSeasonalPriceVehicle(string.Empty, string.Empty);
            
            // Get my vehicles
            var myVehiclesResponse = await VehicleService.GetMyVehicles();
            
            // Get vehicle information
            string vehicleCode = !string.IsNullOrWhiteSpace(TripPreferences!.VehicleCode) ? TripPreferences.VehicleCode! : BookingVehicleCode!;
            // First throws InvalidOperationException if none of the owner's vehicles has the
            // resolved code.
            var myVehicle = myVehiclesResponse.Data.First(vehicle => vehicle.VehicleCode == vehicleCode);
            
            var getPriceRangeAsync = VehicleService.GetVehiclePrice(myVehicle.VehicleCode);

            Task<BaseResponse<double>> getMinimumDailyRateAsync;
            
            // The tier minimum rate needs both make and model. Otherwise a completed task with a
            // null result is used, and the later null-conditional read gives a
            // MinDiscountDailyRate of 0.
            if (myVehicle.Make is not null && myVehicle.Model is not null)
            {
                getMinimumDailyRateAsync = VehicleService.GetVehicleTierMinimumDailyRate(myVehicle.Make.MakeCode, myVehicle.Model.ModelCode);
            }
            else
            {
                IsPricingAvailable = false;
                getMinimumDailyRateAsync = Task.FromResult<BaseResponse<double>>(null)!;
            }
            
            var seaonalPricesResponse = await getSeasonalPricesAsync;

            var priceRangeResponse = await getPriceRangeAsync;
            
            var priceRange = priceRangeResponse.Data;

            if (priceRange is null || !priceRange.IsValid)
            {
                IsPricingAvailable = false;
            }

            if (IsPricingAvailable)
            {
                // The price counts as boosted only when the seasonal response has data with a
                // price type.
                IsPriceBoosted = seaonalPricesResponse.Data?.PriceType.HasValue == true;

                if (IsPriceBoosted)
                {
                    PriceChangeType = (PriceConfigurationType)seaonalPricesResponse.Data!.PriceType!.Value;
                }                              
                
                if (IsPriceBoosted)
                {
                    // Rounding inward keeps whole amounts inside the boosted range; a missing
                    // bound falls back to 1 or 0. Example: 42.3 to 87.9 gives 43 to 87, and a
                    // preference of 90 is clamped to 87. Math.Clamp requires the rounded minimum
                    // not to exceed the maximum.
                    MaxSliderValue = Math.Floor(priceRange.ToWithBoost ?? 1);
                    MinSliderValue = Math.Ceiling(priceRange.FromWithBoost ?? 0);
                    SliderValue = Math.Clamp(priceRange.Preferences, MinSliderValue, MaxSliderValue);
                }
                else if (priceRange is not null && priceRange.IsValid)
                {
                    MaxSliderValue = priceRange.To;
                    MinSliderValue = priceRange.From;
                    SliderValue = priceRange.Preferences;
                }
                
                if (IsPriceBoosted)
                {
                    // The unboosted bounds are kept so that GetBoostedPrice can map a stored
                    // unboosted rate onto the boosted slider.
                    MinUnBoostedSliderValue = priceRange.From;
                    MaxUnBoostedSliderValue = priceRange.To;
                    SeasonStartDate = new DateTimeHandler(seaonalPricesResponse.Data!.StartDate, DateFormat.Iso).Date;
                    SeasonEndDate = new DateTimeHandler(seaonalPricesResponse.Data!.EndDate, DateFormat.Iso).Date;
                }
                
                // The tier rate is awaited only inside this branch, after the slider has been set.
                var minimumDailyRateResponse = await getMinimumDailyRateAsync;
                
                MinDiscountDailyRate = minimumDailyRateResponse?.Data ?? 0;
            }
        }
        
        /// <summary>
        /// Loads the recommended price for a vehicle being added (New mode). A true "CARNOTLISTED"
        /// state item disables pricing. Otherwise the seasonal price, recommended price and tier
        /// minimum rate requests start together and are awaited in turn. Pricing stays available
        /// only when the recommendation has a non-zero market sale price. Boosting needs non-zero
        /// boosted average, minimum and maximum rates plus a seasonal price type.
        /// </summary>
        private async Task LoadDataAdd()
        {
            SetCurrencyFromStateManager();
            
            // The as-cast gives null when the item is absent or not a bool; only an explicit true
            // disables pricing.
            bool? carAlreadyExists = Singleton<StateManager>.Instance.GetItem("CARNOTLISTED") as bool?;

            if (carAlreadyExists == true)
            {
                IsPricingAvailable = false;
            }
            
            if (IsPricingAvailable)
            {                
                var getSeasonalPricesAsync = _paymentService.GetSeasonalPriceVehicle(string.Empty, string.Empty);
                
                var vehiclePriceRangeResponse = VehicleService.GetRecommendedPrice(AddVehicle.ModelCode, AddVehicle.ManufactureYear, AddVehicle.Cc, AddVehicle.OdometerRangeCode);

                var getMinimumDailyRateAsync = VehicleService.GetVehicleTierMinimumDailyRate(AddVehicle.MakeCode, AddVehicle.ModelCode);
                
                var seasonalPricesResponse = await getSeasonalPricesAsync;

                var priceRangeResponse = await vehiclePriceRangeResponse;
                
                var minimumDailyRateResponse = await getMinimumDailyRateAsync;

                MinDiscountDailyRate = minimumDailyRateResponse.Data;

                IsPricingAvailable = priceRangeResponse.Data is not null && priceRangeResponse.Data.MarketSalePrice != 0;

                if (IsPricingAvailable)
                {
                    MaintenanceFeesValue = priceRangeResponse.Data!.MaintenanceDailyFees;
                    Price = priceRangeResponse.Data;

                    // Every boosted rate must be present and non-zero, and the seasonal response
                    // must carry a price type; if any check fails, the unboosted rates are used.
                    IsPriceBoosted = priceRangeResponse.Data!.AverageDailyRateWithBoost is not null
                                     && priceRangeResponse.Data.AverageDailyRateWithBoost != 0
                                     && priceRangeResponse.Data.MinDailyRateWithBoost is not null
                                     && priceRangeResponse.Data.MinDailyRateWithBoost != 0
                                     && priceRangeResponse.Data.MaxDailyRateWithBoost is not null
                                     && priceRangeResponse.Data.MaxDailyRateWithBoost != 0
                                     && seasonalPricesResponse.Data?.PriceType.HasValue == true;

                    if (IsPriceBoosted)
                    {
                        PriceChangeType = (PriceConfigurationType)seasonalPricesResponse.Data!.PriceType!.Value;
                    }
                   
                    if (IsPriceBoosted)
                    {
                        // The boosted bounds are rounded inward as in LoadData, but the slider
                        // takes the boosted average as returned, with no clamp.
                        MaxSliderValue = Math.Floor(Price.MaxDailyRateWithBoost ?? 1);
                        MinSliderValue = Math.Ceiling(Price.MinDailyRateWithBoost ?? 0);
                        MinUnBoostedSliderValue = Math.Ceiling(priceRangeResponse.Data.MinDailyRate);
                        MaxUnBoostedSliderValue = Math.Floor(priceRangeResponse.Data.MaxDailyRate);
                        SliderValue = priceRangeResponse.Data!.AverageDailyRateWithBoost ?? 0;
                        SeasonStartDate = new DateTimeHandler(seasonalPricesResponse.Data!.StartDate, DateFormat.Iso).Date;
                        SeasonEndDate = new DateTimeHandler(seasonalPricesResponse.Data!.EndDate, DateFormat.Iso).Date;
                    }
                    else
                    {
                        // Without a boost the recommended minimum, maximum and average rates are
                        // used without rounding.
                        MaxSliderValue = Price.MaxDailyRate;
                        MinSliderValue = Price.MinDailyRate;
                        SliderValue = priceRangeResponse.Data.TotalAverageDailyRate;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the "Country" state item; if it is absent or of another type, Currency becomes
        /// null and the display texts show no currency name.
        /// </summary>
        private void SetCurrencyFromStateManager()
        {
            var country = Singleton<StateManager>.Instance.GetItem("Country") as Country;
            Currency = country?.CurrencyName;
        }

        /// <summary>
        /// Order matters. Trip periods must exist before the minimum and maximum lists copy them,
        /// and the quarter-hour times before the blocked start and end lists. The configuration
        /// values set in OnNavigation decide which trip periods are built.
        /// </summary>
        private async Task InitializeData()
        {
            PopulateNoticePeriodItems();
            await PopulateTripPeriods();
            PopulateMinimumTripPeriods();
            PopulateMaximumTripPeriods();
            PopulateBlockTimes();
            PopulateBlockedStartTimes();
            PopulateBlockedEndTimes();
        }

        /// <summary>
        /// Must run after InitializeData, because each step looks up its selection in the lists
        /// built there. The daily rate comes last and relies on the slider bounds set by the load
        /// methods.
        /// </summary>
        private void SetUserData()
        {
            SetUserNoticePeriod();
            SetUserMinimumTripPeriod();
            SetUserMaximumTripPeriod();
            SetUserBlockedStartTime();
            SetUserBlockedEndTime();
            SetUserDailyRate();
        }

        /// <summary>
        /// SameDay comes first and AtLeastOneDay second, matching the index-to-enum cast in the
        /// NoticePeriodSelectedIndex setter.
        /// </summary>
        private void PopulateNoticePeriodItems()
        {
            NoticePeriodItems = new ObservableCollection<BaseLookup>
            {
                new(AppResource.noticePeriodSameDay, EnumsNET.Enums.AsString(NoticePeriodType.SameDay, EnumFormat.Description)!),
                new(AppResource.noticePeriodOneDay, EnumsNET.Enums.AsString(NoticePeriodType.AtLeastOneDay, EnumFormat.Description)!)
            };
        }

        /// <summary>
        /// With the bonus on, the general list starts one day past the bonus bound, so the two
        /// lists do not overlap. Example with bound 3: the bonus list is 1d–3d, and the general
        /// list is 4d–6d, 1w–3w and 1m–12m. With the bonus off, the general list starts at the
        /// configured minimum trip duration.
        /// </summary>
        private async Task PopulateTripPeriods()
        {
            int lowerLimitMinTripDays;
            if (IsBonusForShortTripsEnabled)
            {
                lowerLimitMinTripDays = LowerBoundTripDurationForNonBonusInDays;
            }
            else
            {
                lowerLimitMinTripDays = ConfigurationsManager.Configurations.Vehicle.MinimumTripDurationInDays;
            }
            
            _dayPeriods.Clear();
            _weekPeriods.Clear();
            _monthPeriods.Clear();
            
            AddPeriodsToLists(lowerLimitMinTripDays, 365, _dayPeriods, _weekPeriods, _monthPeriods);

            _allTripPeriods.Clear();
            // Labels pair the count with its unit, while NumOfDays converts to days. Example: the
            // "2w" entry reads as 2 weeks and stores 14 days.
            _allTripPeriods.AddRange(_dayPeriods.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.dayUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value)));
            _allTripPeriods.AddRange(_weekPeriods.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.weekUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value * 7)));
            _allTripPeriods.AddRange(_monthPeriods.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.monthUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value * 30)));

            // The bonus lists are cleared and refilled only in this branch; with the bonus off
            // they keep whatever they held before.
            if (IsBonusForShortTripsEnabled)
            {
                _dayPeriodsForShortTrips.Clear();
                _weekPeriodsForShortTrips.Clear();
                _monthPeriodsForShortTrips.Clear();
                
                AddPeriodsToLists(1, UpperBoundTripDurationForBonusInDays, _dayPeriodsForShortTrips, _weekPeriodsForShortTrips, _monthPeriodsForShortTrips);

                _allTripPeriodsForBonus.Clear();
                _allTripPeriodsForBonus.AddRange(_dayPeriodsForShortTrips.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.dayUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value)));
                _allTripPeriodsForBonus.AddRange(_weekPeriodsForShortTrips.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.weekUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value * 7)));
                _allTripPeriodsForBonus.AddRange(_monthPeriodsForShortTrips.Select(kvp => new TripDurationLookup(string.Format("{0:N0} {1}", kvp.Value, AppResource.monthUnit).ConvertToCurrentCulture(), kvp.Key, kvp.Value * 30)));
            }
        }

        /// <summary>
        /// A new collection is assigned on each call, so bound pickers receive a replacement list
        /// rather than an edited one.
        /// </summary>
        private void PopulateMinimumTripPeriods()
        {
            if (!IsBonusForShortTripsEnabled)
            {
                MinimumTripPeriods = new ObservableCollection<TripDurationLookup>(_allTripPeriods);
                
                return;
            }
            
            MinimumTripPeriods = MinOptionSelected == MinNumOfDaysOptions.WithBonus ? new ObservableCollection<TripDurationLookup>(_allTripPeriodsForBonus) : new ObservableCollection<TripDurationLookup>(_allTripPeriods);
        }

        /// <summary>
        /// The maximum list always comes from the general periods, even when the bonus is enabled.
        /// </summary>
        private void PopulateMaximumTripPeriods()
        {
            MaximumTripPeriods = new ObservableCollection<TripDurationLookup>(_allTripPeriods);
        }

        private void PopulateBlockTimes()
        {
            _allBlockTimes.Clear();

            for (int i = 0; i < BlockedTimesCount; i++)
            {
                _allBlockTimes.Add(TimeSpan.FromMinutes(i * 15));
            }
        }

        /// <summary>
        /// Each label formats today's date plus the offset through the fromTime resource. The code
        /// is the offset's tick count, and Time keeps the TimeSpan for matching stored values.
        /// </summary>
        private void PopulateBlockedStartTimes()
        {
            BlockedStartTimes = new ObservableCollection<TimeLookup>(new[] {NotSetTimeLookup}.Concat(_allBlockTimes.Select(blockedTime =>
                new TimeLookup(string.Format(AppResource.fromTime, DateTime.Now.Date.Add(blockedTime)).ConvertToCurrentCulture(), blockedTime.Ticks.ToString())
                {
                    Time = blockedTime
                })));
        }

        private void PopulateBlockedEndTimes()
        {
            // Built the same way as the start times but with the toTime resource, and again with
            // NotSetTimeLookup first.
            BlockedEndTimes = new ObservableCollection<TimeLookup>(new[] {NotSetTimeLookup}.Concat(_allBlockTimes.Select(blockedTime =>
                new TimeLookup(string.Format(AppResource.toTime, DateTime.Now.Date.Add(blockedTime)).ConvertToCurrentCulture(), blockedTime.Ticks.ToString())
                {
                    Time = blockedTime
                })));
        }

        #endregion

        #region PreviousUserData

        /// <summary>
        /// In New mode, the preferences on AddVehicle are used first, then TripPreferences, then 0.
        /// AdvanceNoticeInDays is used directly as the list index. An unknown mode throws.
        /// </summary>
        private void SetUserNoticePeriod()
        {
            switch (FormMode)
            {
                case PricingPageMode.None:
                    NoticePeriodSelectedIndex = 0;
                    break;
                case PricingPageMode.New:
                    NoticePeriodSelectedIndex = AddVehicle.TripPreferences is null ? (TripPreferences is null ? 0 : TripPreferences.AdvanceNoticeInDays) : AddVehicle.TripPreferences.AdvanceNoticeInDays;
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    NoticePeriodSelectedIndex = TripPreferences is null ? 0 : TripPreferences.AdvanceNoticeInDays;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Without overrides, WithBonus is chosen when the bonus is enabled and LimitRentalDays is
        /// set or no preferences exist; Shortage is chosen otherwise. WithBonus reads
        /// LimitRentalDays, Shortage reads MinTripDays, and both default to 1. With a bonus bound
        /// of 3, LimitRentalDays 2 selects "2 days", while 5 matches nothing and falls back to the
        /// last entry, "3 days".
        /// </summary>
        private void SetUserMinimumTripPeriod(MinNumOfDaysOptions? minOptionOverride = null, int? minNumOfDaysOverride = null)
        {
            int currentMinTripDays;
            
            switch (FormMode)
            {
                case PricingPageMode.None:
                    currentMinTripDays = 1;
                    break;
                case PricingPageMode.New:
                    // If this assignment changes the option, the setter rebuilds the list and
                    // re-enters this method with that option as override before the outer call
                    // continues and selects again.
                    MinOptionSelected = minOptionOverride ?? (IsBonusForShortTripsEnabled ?
                        (AddVehicle.TripPreferences is null ? TripPreferences is null ? MinNumOfDaysOptions.WithBonus : TripPreferences.LimitRentalDays is null ? MinNumOfDaysOptions.Shortage : MinNumOfDaysOptions.WithBonus : AddVehicle.TripPreferences.LimitRentalDays is null ? MinNumOfDaysOptions.Shortage : MinNumOfDaysOptions.WithBonus) : MinNumOfDaysOptions.Shortage);

                    currentMinTripDays = minNumOfDaysOverride ?? (IsBonusForShortTripsEnabled && MinOptionSelected == MinNumOfDaysOptions.WithBonus ?
                        (AddVehicle.TripPreferences is null ? TripPreferences?.LimitRentalDays ?? 1 : AddVehicle.TripPreferences.LimitRentalDays ?? 1) : AddVehicle.TripPreferences is null ? TripPreferences?.MinTripDays ?? 1 : AddVehicle.TripPreferences.MinTripDays);
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    MinOptionSelected = minOptionOverride ?? (IsBonusForShortTripsEnabled ?
                        (TripPreferences is null ? MinNumOfDaysOptions.WithBonus : TripPreferences.LimitRentalDays is null ? MinNumOfDaysOptions.Shortage : MinNumOfDaysOptions.WithBonus) : MinNumOfDaysOptions.Shortage);

                    currentMinTripDays = minNumOfDaysOverride ?? (IsBonusForShortTripsEnabled && MinOptionSelected == MinNumOfDaysOptions.WithBonus ?
                        TripPreferences?.LimitRentalDays ?? 1 : TripPreferences?.MinTripDays ?? 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // When no entry matches, WithBonus takes the longest bonus period and Shortage the
            // shortest general period; an empty list leaves the selection null.
            MinimumTripPeriodSelectedItem = MinimumTripPeriods.FirstOrDefault(minTripPeriod => minTripPeriod.NumOfDays == currentMinTripDays) ?? (MinOptionSelected == MinNumOfDaysOptions.WithBonus ?
                MinimumTripPeriods.LastOrDefault() : MinimumTripPeriods.FirstOrDefault());
        }
        
        /// <summary>
        /// Defaults to 360 days, the 12-month entry. Example: a stored 14 matches "2 weeks". A
        /// stored 10 matches nothing and falls back to the last entry; Last throws
        /// InvalidOperationException if the list is empty.
        /// </summary>
        private void SetUserMaximumTripPeriod()
        {
            int currentMaxTripDays;
            
            switch (FormMode)
            {
                case PricingPageMode.None:
                    currentMaxTripDays = 360;
                    break;
                case PricingPageMode.New:
                    currentMaxTripDays = AddVehicle.TripPreferences is null ? TripPreferences is null ? 360 : TripPreferences.MaxTripDays ?? 360 : AddVehicle.TripPreferences.MaxTripDays ?? 360;
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    currentMaxTripDays = TripPreferences is null ? 360 : TripPreferences.MaxTripDays ?? 360;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            MaximumTripPeriodSelectedItem = MaximumTripPeriods!.FirstOrDefault(maxTripPeriod => maxTripPeriod.NumOfDays == currentMaxTripDays) ?? MaximumTripPeriods!.Last();
        }

        /// <summary>
        /// A stored time string is parsed as a TimeSpan and matched against the quarter-hour
        /// entries. Empty or absent values, and times that match no slot such as 10:07, select
        /// NotSetTimeLookup.
        /// </summary>
        private void SetUserBlockedStartTime()
        {
            TimeSpan? currentBlockedStartTime;
            
            switch (FormMode)
            {
                case PricingPageMode.None:
                    currentBlockedStartTime = null;
                    break;
                case PricingPageMode.New:
                    currentBlockedStartTime = AddVehicle.TripPreferences is null ? TripPreferences is null ? null : !string.IsNullOrWhiteSpace(TripPreferences.BlockedStartTime) ? DateTimeHandler.ToTimeSpan(TripPreferences.BlockedStartTime, DateFormat.StandardIso) : null :
                        !string.IsNullOrWhiteSpace(AddVehicle.TripPreferences.BlockedStartTime) ? DateTimeHandler.ToTimeSpan(AddVehicle.TripPreferences.BlockedStartTime, DateFormat.StandardIso) : null;
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    currentBlockedStartTime = TripPreferences is null ? null : !string.IsNullOrWhiteSpace(TripPreferences.BlockedStartTime) ? DateTimeHandler.ToTimeSpan(TripPreferences.BlockedStartTime, DateFormat.StandardIso) : null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (currentBlockedStartTime is not null)
            {
                BlockedStartTimeSelectedItem = BlockedStartTimes!.FirstOrDefault(startTime => startTime.Time == currentBlockedStartTime) ?? NotSetTimeLookup;
            }
            else
            {
                BlockedStartTimeSelectedItem = NotSetTimeLookup;
            }
        }

        /// <summary>
        /// Mirrors SetUserBlockedStartTime for BlockedEndTime, including the order in which New
        /// mode looks for preferences.
        /// </summary>
        private void SetUserBlockedEndTime()
        {
            TimeSpan? currentBlockedEndTime;
            
            switch (FormMode)
            {
                case PricingPageMode.None:
                    currentBlockedEndTime = null;
                    break;
                case PricingPageMode.New:
                    currentBlockedEndTime = AddVehicle.TripPreferences is null ? TripPreferences is null ? null : !string.IsNullOrWhiteSpace(TripPreferences.BlockedEndTime) ? DateTimeHandler.ToTimeSpan(TripPreferences.BlockedEndTime, DateFormat.StandardIso) : null :
                        !string.IsNullOrWhiteSpace(AddVehicle.TripPreferences.BlockedEndTime) ? DateTimeHandler.ToTimeSpan(AddVehicle.TripPreferences.BlockedEndTime, DateFormat.StandardIso) : null;
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    currentBlockedEndTime = TripPreferences is null ? null : !string.IsNullOrWhiteSpace(TripPreferences.BlockedEndTime) ? DateTimeHandler.ToTimeSpan(TripPreferences.BlockedEndTime, DateFormat.StandardIso) : null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (currentBlockedEndTime is not null)
            {
                BlockedEndTimeSelectedItem = BlockedEndTimes!.FirstOrDefault(startTime => startTime.Time == currentBlockedEndTime) ?? NotSetTimeLookup;
            }
            else
            {
                BlockedEndTimeSelectedItem = NotSetTimeLookup;
            }
        }

        /// <summary>
        /// Keeps a loaded slider value unless it is 0 or rounds to either bound. Example: bounds 40
        /// and 80 keep 55 but recompute 80. Otherwise the midpoint is used, a non-zero stored
        /// DailyRate replaces it, and when boosted the result goes through GetBoostedPrice.
        /// </summary>
        private void SetUserDailyRate()
        {
            // Comparing rounded values against double.Epsilon amounts to asking whether the
            // whole-number amounts differ.
            if (SliderValue != 0 &&
                Math.Abs(Math.Round(SliderValue) - Math.Round(MinSliderValue)) > double.Epsilon &&
                Math.Abs(Math.Round(SliderValue) - Math.Round(MaxSliderValue)) > double.Epsilon)
            {
                return;
            }

            double currentDailyRate = (MinSliderValue + MaxSliderValue) / 2;
            
            switch (FormMode)
            {
                case PricingPageMode.None:
                    currentDailyRate = (MinSliderValue + MaxSliderValue) / 2;
                    break;
                case PricingPageMode.New:
                    currentDailyRate = AddVehicle.TripPreferences is null ? TripPreferences is null ? currentDailyRate : TripPreferences.DailyRate != 0 ? TripPreferences.DailyRate : currentDailyRate :
                        AddVehicle.TripPreferences.DailyRate != 0 ? AddVehicle.TripPreferences.DailyRate : currentDailyRate;
                    
                    if (IsPriceBoosted)
                    {
                        currentDailyRate = GetBoostedPrice(currentDailyRate);
                    }
                    break;
                case PricingPageMode.Edit:
                case PricingPageMode.EditAll:
                case PricingPageMode.EditAndBack:
                case PricingPageMode.Publish:
                case PricingPageMode.Rejection:
                    currentDailyRate = TripPreferences is null ? currentDailyRate : TripPreferences.DailyRate != 0 ? TripPreferences.DailyRate : currentDailyRate;
                    
                    if (IsPriceBoosted)
                    {
                       currentDailyRate = GetBoostedPrice(currentDailyRate);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            SliderValue = currentDailyRate;
        }

        // Boosted Pricing
        private double GetBoostedPrice(double unBoostedPrice)
        {
            // Linear mapping of the unboosted range onto the boosted one: MinUnBoosted maps to
            // MinSlider and MaxUnBoosted to MaxSlider. Example: 40–80 onto 50–100 maps 60 to
            // (50×−20 + 100×−20)/−40 = 75. Equal unboosted bounds make the divisor zero, and
            // values outside the range extrapolate.
            return ((MinSliderValue * (unBoostedPrice - MaxUnBoostedSliderValue)) + (MaxSliderValue * (MinUnBoostedSliderValue - unBoostedPrice))) / (MinUnBoostedSliderValue - MaxUnBoostedSliderValue);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// With no "PricingPageMode" parameter the mode is None, and OnNavigation then loads
        /// nothing.
        /// </summary>
        private void TrySetFormMode(IParameters parameters)
        {
            if (!parameters.TryGetValue("PricingPageMode", out PricingPageMode formMode))
            {
                formMode = PricingPageMode.None;
            }
            
            FormMode = formMode;
        }

        /// <summary>
        /// Takes the first source found, in this order: "TripPreferences" as TripPreferences, then
        /// the same key as TripPreference, then a "Vehicle" parameter, then a "VehicleCode"
        /// parameter. After those come the "MyVehicle" state item when it has a code, then the
        /// "TripPreferences" state item, and finally an empty instance.
        /// </summary>
        private void TrySetTripPreferences(IParameters parameters)
        {
            if (parameters.TryGetValue("TripPreferences", out TripPreferences? tripPreferences))
            {
                TripPreferences = tripPreferences;
                
                return;
            }
            
            if (parameters.TryGetValue("TripPreferences", out TripPreference? tripPreference))
            {
                TripPreferences = new TripPreferences(tripPreference);

                return;
            }

            if (parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle? addEditVehicle))
            {
                TripPreferences = new TripPreferences(addEditVehicle.TripPreferences)
                {
                    VehicleCode = addEditVehicle.VehicleCode
                };

                return;
            }

            if (parameters.TryGetValue("VehicleCode", out string? vehicleCode))
            {
                TripPreferences = new TripPreferences
                {
                    VehicleCode = vehicleCode
                };

                return;
            }

            // A stored vehicle without a code is skipped, so control falls through to the stored
            // preferences.
            Models.MyVehicle.MyVehicle vehicle = Singleton<StateManager>.Instance.GetItem("MyVehicle") as Models.MyVehicle.MyVehicle ?? new Models.MyVehicle.MyVehicle();

            if (!string.IsNullOrWhiteSpace(vehicle.VehicleCode))
            {
                TripPreferences = new TripPreferences(vehicle.TripPreferences)
                {
                    VehicleCode = vehicle.VehicleCode
                };

                return;
            }
            
            TripPreferences = Singleton<StateManager>.Instance.GetItem("TripPreferences") as TripPreferences ?? new TripPreferences();
        }

        /// <summary>
        /// Uses the "Vehicle" parameter, or else the "AddVehicle" state item, or else a new
        /// instance. The ??= also covers a parameter that is present but null.
        /// </summary>
        private void TrySetAddVehicle(IParameters parameters)
        {
            if (!parameters.TryGetValue("Vehicle", out Models.AddVehicle.AddVehicle? addEditVehicle))
            {
                addEditVehicle = Singleton<StateManager>.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle ?? new Models.AddVehicle.AddVehicle();
            }

            addEditVehicle ??= new Models.AddVehicle.AddVehicle();

            AddVehicle = addEditVehicle;
        }

        /// <summary>
        /// Must run after TrySetTripPreferences, since it writes into TripPreferences with a
        /// null-forgiving operator. The code is also kept in BookingVehicleCode for LoadData's
        /// fallback.
        /// </summary>
        private void TrySetRejectionParameters(IParameters parameters)
        {
            if (parameters.TryGetValue("VehicleCode", out string? vehicleCode))
            {
                BookingVehicleCode = vehicleCode;
                TripPreferences!.VehicleCode = vehicleCode;
            }
            
            if (parameters.TryGetValue("OnSubmitAction", out Func<bool, Task>? onSubmit))
            {
                OnSubmitAction = onSubmit;
            }
        }

        #endregion

        /// <summary>
        /// Work happens only on forward navigation, not when returning to the page. Configuration
        /// is read before the mode branch because trip-period building depends on the bonus flag
        /// and bound. Each loading mode then runs its input setup, a load, InitializeData and
        /// SetUserData in that order. New mode reads an AddVehicle and calls LoadDataAdd; the other
        /// loading modes resolve TripPreferences and call LoadData.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            if (navigationMode == NavigationMode.New)
            {
                ShowLoading();

                WeeklyDiscountPercent = ConfigurationsManager.Configurations.Vehicle.OwnerWeeklyDiscount;
                FortnightlyDiscountPercent = ConfigurationsManager.Configurations.Vehicle.OwnerFortnightlyDiscount;
                MonthlyDiscountPercent = ConfigurationsManager.Configurations.Vehicle.OwnerMonthlyDiscount;
                UpperBoundTripDurationForBonusInDays = ConfigurationsManager.Configurations.Vehicle.UpperBoundDurationForShortTripsInDays;
                IsBonusForShortTripsEnabled = ConfigurationsManager.Configurations.Vehicle.EnableShortTripBonus;
                var shortTipBonusInPercentage = ConfigurationsManager.Configurations.Vehicle.ShortTipBonusInPercentage;
                BonusExtraPercentage = shortTipBonusInPercentage / 100;
                TrySetFormMode(parameters);

                switch (FormMode)
                {
                    case PricingPageMode.New:
                        TrySetAddVehicle(parameters);
                        await LoadDataAdd();
                        await InitializeData();
                        SetUserData();
                        break;
                    case PricingPageMode.Edit:
                    case PricingPageMode.EditAll:
                        TrySetTripPreferences(parameters);
                        // Every loading mode except New marks the page as editing existing data.
                        IsUserEditing = true;
                        await LoadData();
                        await InitializeData();
                        SetUserData();
                        break;
                    case PricingPageMode.EditAndBack:
                        TrySetTripPreferences(parameters);
                        IsUserEditing = true;
                        await LoadData();
                        await InitializeData();
                        SetUserData();
                        break;
                    case PricingPageMode.Publish:
                        TrySetTripPreferences(parameters);
                        IsUserEditing = true;
                        await LoadData();
                        await InitializeData();
                        SetUserData();
                        break;
                    case PricingPageMode.Rejection:
                        TrySetTripPreferences(parameters);
                        // Comes after TrySetTripPreferences so that a "VehicleCode" parameter
                        // overrides whatever code the preferences resolved to.
                        TrySetRejectionParameters(parameters);
                        IsUserEditing = true;
                        await LoadData();
                        await InitializeData();
                        SetUserData();
                        break;
                    case PricingPageMode.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                HideLoading();
            }
        }

        /// <summary>
        /// The base call runs first so listeners see the source property before its dependents. A
        /// new computed property must have its inputs added to these cases, or its binding will not
        /// refresh.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(WeeklyDiscountPercent):
                    RaisePropertyChanged(nameof(SelectedWeeklyDiscountPricingRange));
                    RaisePropertyChanged(nameof(Discount));
                    break;
                case nameof(Currency):
                // Currency and MinSliderValue both refresh every currency text, while
                // MaxSliderValue refreshes only MaxCurrencyPerDay.
                case nameof(MinSliderValue):
                    RaisePropertyChanged(nameof(MinCurrencyPerDay));
                    RaisePropertyChanged(nameof(MaxCurrencyPerDay));
                    RaisePropertyChanged(nameof(SelectedFortnightlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedWeeklyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedMonthlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedPricingRange));
                    break;
                case nameof(MonthlyDiscountPercent):
                    RaisePropertyChanged(nameof(SelectedMonthlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(Discount));
                    break;
                case nameof(MaxSliderValue):
                    RaisePropertyChanged(nameof(MaxCurrencyPerDay));
                    break;
                case nameof(FortnightlyDiscountPercent):
                // MinDiscountDailyRate decides whether the discounts apply, so all three multi-day
                // totals depend on it.
                case nameof(MinDiscountDailyRate):
                    RaisePropertyChanged(nameof(SelectedFortnightlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedWeeklyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedMonthlyDiscountPricingRange));
                    break;
                case nameof(SliderValue):
                    RaisePropertyChanged(nameof(SelectedFortnightlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedWeeklyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedMonthlyDiscountPricingRange));
                    RaisePropertyChanged(nameof(SelectedPricingRange));
                    break;
                case nameof(UpperBoundTripDurationForBonusInDays):
                    RaisePropertyChanged(nameof(LowerBoundTripDurationForNonBonusInDays));
                    RaisePropertyChanged(nameof(IsMinTripPeriodActive));
                    break;
                // Toggling the bonus refreshes only the active flag; the period lists change only
                // when InitializeData or the MinOptionSelected setter rebuilds them.
                case nameof(IsBonusForShortTripsEnabled):
                    RaisePropertyChanged(nameof(IsMinTripPeriodActive));
                    break;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
