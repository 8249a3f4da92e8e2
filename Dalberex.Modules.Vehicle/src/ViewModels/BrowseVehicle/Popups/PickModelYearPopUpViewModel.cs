/*
 * Lets the user pick a model-year range between a fixed lower bound and next calendar year, then
 * hands the result to a dismiss callback. Initialize reads optional "YearFrom" and "YearTo" values
 * and the callback from the navigation parameters. Subscriptions set up in the constructor keep
 * the entry properties and FromYear/ToYear mirrored in both directions. Apply and Clear each take
 * the callback, clear it, and invoke it. Both commands are gated by NoCommandsIsExecuting.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickModelYearPopUpViewModel : ReactivePageViewModel, IResultPageViewModel<(int? minYear, int? maxYear)?>
    {
        private const int MinYearValue = 2005;
        private static int? _maxYearValue;

        /// <summary>
        /// The value is computed on first access and cached in a static field, so every instance in
        /// the process shares it. First read in year Y gives Y+1 until the process restarts.
        /// </summary>
        private static int MaxYearValue =>
            _maxYearValue ??= DateTime.Now.Year + 1;

        private readonly IPopUpService _popUpService;

        public PickModelYearPopUpViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService) : base(
            navigationService,
            cultureManager)
        {
            _popUpService = popUpService;

            // A null entry falls back to the matching bound, and a non-null entry goes through
            // Clamp with both bounds. The reverse subscriptions below write the year back into the
            // entry. The loop settles because [Reactive] properties raise a change only when the
            // value differs.
            this.WhenAnyValue(vm => vm.FromYearEntryValue)
                .Subscribe(
                    minYearEntryValue =>
                        FromYear = minYearEntryValue?.Clamp(MinYearValue, MaxYearValue) ?? MinYearValue)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.ToYearEntryValue)
                .Subscribe(
                    maxYearEntryValue =>
                        ToYear = maxYearEntryValue?.Clamp(MinYearValue, MaxYearValue) ??
                                 MaxYearValue)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.FromYear)
                .Subscribe(
                    fromYear =>
                        FromYearEntryValue = fromYear)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.ToYear)
                .Subscribe(
                    toYear =>
                        ToYearEntryValue = toYear)
                .DisposeWith(Disposal);

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteApplyCommand,
                NoCommandsIsExecuting,
                Exceptions);
            ClearCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteClearCommand,
                NoCommandsIsExecuting,
                Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(
                ApplyCommand.IsExecuting,
                ClearCommand.IsExecuting);
        }

        /// <summary>
        /// Apply and Clear always pass a non-null tuple. The nullable outer type is never produced
        /// here.
        /// </summary>
        public Func<(int? minYear, int? maxYear)?, Task> DismissAction { get; set; }

        [Reactive]
        public double? MinYearSliderValue { get; set; }
        [Reactive]
        public double? MaxYearSliderValue { get; set; }
        [Reactive]
        public double? FromYearEntryValue { get; set; }
        [Reactive]
        public double? ToYearEntryValue { get; set; }
        [Reactive]
        public double FromYear { get; set; }
        [Reactive]
        public double ToYear { get; set; }

        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        public ReactiveCommand<Unit, Unit> ClearCommand { get; }

        private async Task ExecuteApplyCommand()
        {
            // Comparing against double.Epsilon is in effect an exact-equality test, and a side
            // left at its bound means "no limit". For example, FromYear 2005 and ToYear 2018 gives
            // (null, 2018), while both at their bounds gives (null, null).
            var isMinRangeReset = Math.Abs(FromYear - MinYearValue) < double.Epsilon;
            var isMaxRangeReset = Math.Abs(ToYear - MaxYearValue) < double.Epsilon;
            var result = isMinRangeReset && isMaxRangeReset
                ? (minYear: default(int?), maxYear: default(int?))
                : (minYear: isMinRangeReset ? default(int?) : (int)FromYear, maxYear: isMaxRangeReset ? default(int?) : (int)ToYear);

            // The callback is copied and cleared before awaiting. A later Apply or Clear then
            // finds null and awaits a completed task instead of invoking the callback a second
            // time.
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(result) ?? Task.CompletedTask);
        }

        private async Task ExecuteClearCommand()
        {
            // Resetting to the bounds also updates the entry values through the constructor
            // subscriptions. The callback then receives (null, null).
            FromYear = MinYearValue;
            ToYear = MaxYearValue;

            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke((default, default)) ?? Task.CompletedTask);
        }

        #region Overrides of PageViewModel

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A missing key leaves null, and the lines below replace null with the matching bound.
            var minPriceValue = parameters.TryGetValue("YearFrom", out int? minValue) ? minValue : default;
            var maxPriceValue = parameters.TryGetValue("YearTo", out int? maxValue) ? maxValue : default;

            FromYear = minPriceValue ?? MinYearValue;
            ToYear = maxPriceValue ?? MaxYearValue;
            MinYearSliderValue = MinYearValue;
            MaxYearSliderValue = MaxYearValue;
            FromYearEntryValue = minPriceValue ?? MinYearValue;
            ToYearEntryValue = maxPriceValue ?? MaxYearValue;

            // If this key is absent, DismissAction keeps its current value. On a fresh instance
            // that is null, so the commands finish without notifying anyone.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<(int? minYear, int? maxYear)?, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        #endregion
    }
}
