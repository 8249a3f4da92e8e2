/*
 * Backs the owner incentive page, which shows how a vehicle's earnings compare with its market
 * value and a set of goal fractions. The initialise command runs when the page becomes active, not
 * on navigation. Choosing a CurrentFinancialSummary raises notices for market value, earnings and
 * depreciation, then runs CalculateProfitsCommand. The goal figures are computed on every read
 * from Goals, TotalEarnings and MarketValue. OnPropertyChanged therefore re-raises notices along
 * their dependency chain so that bindings refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Extensions;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using Dalberex.Modules.Payment.ViewModels.Commands.Owner.OwnerIncentive;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Identity;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models;

namespace Dalberex.Modules.Payment.ViewModels.Owner
{
    public sealed class OwnerIncentivePageViewModel : PageViewModel, IActiveAware
    {
        internal readonly IConfigurationsManager ConfigurationsManager;
        internal readonly IUserSettingsManager UserSettingsManager;
        internal readonly IPaymentService PaymentService;
        internal readonly IIdentityService IdentityService;

        private OwnerProfile? _ownerProfile;
        internal OwnerProfile? OwnerProfile
        {
            get => _ownerProfile;
            set
            {
                SetProperty(ref _ownerProfile, value, () =>
                {
                    RaisePropertyChanged(nameof(Rating));
                    RaisePropertyChanged(nameof(ResponseTimeInMinutes));
                });
            }
        }

        /// <summary>
        /// Tells the compiler that OwnerProfile is non-null whenever this is true, which lets
        /// Rating read it without a null check.
        /// </summary>
        [MemberNotNullWhen(true, nameof(OwnerProfile))]
        public bool IsProfileValid => OwnerProfile is not null;

        private double[]? _goals;
        public double[]? Goals
        {
            get => _goals;

            set => SetProperty(ref _goals, value, () =>
            {
                RaisePropertyChanged(nameof(CurrentGoal));
                RaisePropertyChanged(nameof(AchievedGoals));
            });
        }

        /// <summary>
        /// Falls back to 0 while no vehicle summary is selected.
        /// </summary>
        public double TotalEarnings => CurrentFinancialSummary?.TotalEarning ?? 0;

        public double CurrentGoal
        {
            get
            {
                // Goals are fractions of market value; the current one is the lowest not yet
                // reached. The cast to double? makes the case where no goal is above the progress
                // come back as null rather than 0, and that null falls back to 1, the full market
                // value.
                var currentGoal =
                    Goals?
                        .Cast<double?>()
                        .OrderBy(goal => goal)
                        .FirstOrDefault(goal => OverallProgress < goal);

                // With Goals {0.25, 0.5, 0.75}, a progress of 0.6 gives 0.75. A progress of 0.8
                // finds no goal and gives 1.
                return currentGoal ?? 1;
            }
        }

        public string GoalHintText
        {
            get
            {
                // The current goal amount is shown with no decimals until earnings reach market
                // value, where RemainingToTotalGoal clamps to 0 and the all-goals text is shown.
                return RemainingToTotalGoal != 0
                    ? string.Format(AppResource.yourCurrentGoal, CurrentGoalValue.ToString("N0"))
                    : string.Format(AppResource.youAchievedAllGoals);
            }
        }

        /// <summary>
        /// MarketValue is never 0 because it falls back to 1, so the ratio stays finite; 3,000
        /// earned on 12,000 gives 0.25.
        /// </summary>
        public double OverallProgress => TotalEarnings / MarketValue;
        /// <summary>
        /// Clamped so earnings past the goal give 0, never a negative amount.
        /// </summary>
        public double RemainingToCurrentGoal => (CurrentGoalValue < TotalEarnings) ? 0 : CurrentGoalValue - TotalEarnings;
        public double RemainingToTotalGoal => (MarketValue < TotalEarnings) ? 0 : MarketValue - TotalEarnings;
        /// <summary>
        /// Lists the goals below the current one in the reverse of their order in Goals, as a new
        /// collection on each read.
        /// </summary>
        public ObservableCollection<double> AchievedGoals => new ObservableCollection<double>(Goals?.Where(g => g < CurrentGoal).Reverse() ?? Array.Empty<double>());
        /// <summary>
        /// A missing summary or a market value of 0 gives 1, so divisions by this value never
        /// divide by zero.
        /// </summary>
        public double MarketValue => (CurrentFinancialSummary is null || CurrentFinancialSummary.MarketValue == 0) ? 1 : CurrentFinancialSummary.MarketValue;
        public double NextYearMarketValue => MarketValue - Depreciation;
        /// <summary>
        /// A goal of 0.5 on a market value of 12,000 gives 6,000.
        /// </summary>
        public double CurrentGoalValue => CurrentGoal * MarketValue;
        public double Depreciation => CurrentFinancialSummary?.Depreciation ?? 0;
        /// <summary>
        /// Progress 0.25 against a goal of 0.5 gives 0.5, meaning halfway to the current goal.
        /// </summary>
        public double CurrentGoalProgress => OverallProgress / CurrentGoal;

        private ObservableCollection<VehicleFinancialSummary>? _financialSummaries;
        public ObservableCollection<VehicleFinancialSummary>? FinancialSummaries
        {
            get => _financialSummaries;
            set => SetProperty(ref _financialSummaries, value);
        }

        private VehicleFinancialSummary? _currentFinancialSummary;
        public VehicleFinancialSummary? CurrentFinancialSummary
        {
            get => _currentFinancialSummary;
            set
            {
                // The three notices go out first so the chain in OnPropertyChanged refreshes the
                // goal figures. CalculateProfitsCommand then runs on every change of vehicle.
                SetProperty(ref _currentFinancialSummary, value, () =>
                {
                    RaisePropertyChanged(nameof(MarketValue));
                    RaisePropertyChanged(nameof(TotalEarnings));
                    RaisePropertyChanged(nameof(Depreciation));

                    CalculateProfitsCommand.Execute();
                });
            }
        }

        private int _completedTrips;
        public int CompletedTrips
        {
            get => _completedTrips;
            set => SetProperty(ref _completedTrips, value);
        }

        public float Rating => IsProfileValid
            ? OwnerProfile.RatingAverage
            : 0;

        /// <summary>
        /// Gives a value only when the profile is present and AverageResponseHours parses as a
        /// double under the current culture; "1.5" becomes 90 minutes. The checked cast throws
        /// OverflowException if the minutes exceed int's range.
        /// </summary>
        public int ResponseTimeInMinutes => (IsProfileValid
            , OwnerProfile is null
            , double.TryParse(OwnerProfile?.AverageResponseHours, out var result))
            switch
        {
            (true, false, true) => checked((int)Math.Round(result * 60)),
            _ => 0
        };

        private OwnerTier _currentTier;
        public OwnerTier CurrentTier
        {
            get => _currentTier;
            set => SetProperty(ref _currentTier, value);
        }

        private OwnerTier _nextTier;
        public OwnerTier NextTier
        {
            get => _nextTier;
            set => SetProperty(ref _nextTier, value);
        }

        private string _incentiveMessage;
        public string IncentiveMessage
        {
            get => _incentiveMessage;
            set => SetProperty(ref _incentiveMessage, value);
        }

        /// <summary>
        /// Each read builds a new command that opens the page with the given key.
        /// </summary>
        public DelegateCommand OpenOwnerEarningsPageCommand => new NavigationCommandHandler(NavigationService).OpenPage("Payment_OwnerEarnings");
        public DelegateCommand VehicleChoiceCommand => new VehicleChoiceCommandHandler(this).Subscribe();
        public DelegateCommand CalculateProfitsCommand => new CalculateProfitsCommandHandler(this).Subscribe();
        public DelegateCommand InitIncentiveProfitsCommand => new InitIncentiveProfitsCommandHandler(this).Subscribe();
        public DelegateCommand OpenOwnerTiersCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_IncentiveDetails");
        public OwnerIncentivePageViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IConfigurationsManager configurationsManager
            , IUserSettingsManager userSettingsManager
            , IPaymentService paymentService
            , IIdentityService identityService) : base(navigationService, pageDialogService)
        {
            ConfigurationsManager = configurationsManager;
            UserSettingsManager = userSettingsManager;
            PaymentService = paymentService;
            IdentityService = identityService;

            // Loading is tied to activation, so this handler must be attached before IsActive is
            // first set.
            IsActiveChanged += OwnerIncentivePageViewModel_IsActiveChanged;
        }

        private void OwnerIncentivePageViewModel_IsActiveChanged(object? sender, EventArgs e)
        {
            // Deactivation does nothing; every activation reruns the initialise command.
            if (!IsActive)
                return;

            InitIncentiveProfitsCommand.TryExecuteCommand();
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            // Nothing is loaded here; IsActiveChanged does the loading instead.
            return Task.CompletedTask;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // The base call sends the original notice before the derived ones. Each
            // RaisePropertyChanged below comes back through this method, so notices cascade. For
            // example, MarketValue leads to OverallProgress, then CurrentGoal, then
            // CurrentGoalValue, then GoalHintText, and some properties receive more than one
            // notice per change.
            base.OnPropertyChanged(args);

            if (string.Equals(args.PropertyName, nameof(MarketValue)))
            {
                RaisePropertyChanged(nameof(OverallProgress));
                RaisePropertyChanged(nameof(CurrentGoalValue));
                RaisePropertyChanged(nameof(RemainingToTotalGoal));
                RaisePropertyChanged(nameof(NextYearMarketValue));
            }
            else if (string.Equals(args.PropertyName, nameof(TotalEarnings)))
            {
                RaisePropertyChanged(nameof(OverallProgress));
                RaisePropertyChanged(nameof(RemainingToCurrentGoal));
                RaisePropertyChanged(nameof(RemainingToTotalGoal));
            }
            else if (string.Equals(args.PropertyName, nameof(OverallProgress)))
            {
                RaisePropertyChanged(nameof(CurrentGoal));
                RaisePropertyChanged(nameof(CurrentGoalProgress));
            }
            else if (string.Equals(args.PropertyName, nameof(CurrentGoal)))
            {
                RaisePropertyChanged(nameof(CurrentGoalValue));
                RaisePropertyChanged(nameof(AchievedGoals));
                RaisePropertyChanged(nameof(CurrentGoalProgress));
            }
            else if (string.Equals(args.PropertyName, nameof(CurrentGoalValue)))
            {
                RaisePropertyChanged(nameof(RemainingToCurrentGoal));
                RaisePropertyChanged(nameof(GoalHintText));
            }
            else if (string.Equals(args.PropertyName, nameof(Depreciation)))
            {
                RaisePropertyChanged(nameof(NextYearMarketValue));
            }
            else if (string.Equals(args.PropertyName, nameof(RemainingToTotalGoal)))
            {
                RaisePropertyChanged(nameof(GoalHintText));
            }
        }

        private bool _isActive;
        public event EventHandler? IsActiveChanged;
        public bool IsActive
        {
            get => _isActive;
            // IsActiveChanged is raised from the change callback, after the new value is stored.
            set => SetProperty(ref _isActive, value, () => IsActiveChanged?.Invoke(this, EventArgs.Empty));
        }
    }
}
