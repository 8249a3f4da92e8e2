/*
 * Backs a pop-up for picking a price range and a per-period pricing display, and returns the
 * choice through a callback supplied by the caller. Initialize builds the three period options and
 * seeds the range, the display and the callback from navigation parameters. Subscriptions set up
 * in the constructor keep the entry values and FromPrice/ToPrice in step. They also keep each
 * option's IsSelected flag in line with SelectedPricingDisplay. Apply and Clear each hand a
 * (Price, PricingPer) tuple to the callback once, then drop it.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickPricingOptionsPopUpViewModel : ReactivePageViewModel, IResultPageViewModel<(Price price, PricingPer pricingDisplay)?>
    {
        /// <summary>
        /// Lower bound of the range; when applying, a FromPrice equal to it means no lower limit.
        /// </summary>
        private const int MinPriceValue = 0;

        /// <summary>
        /// Upper bound of the range; when applying, a ToPrice equal to it means no upper limit.
        /// </summary>
        private const int MaxPriceValue = 10000;

        /// <summary>
        /// Used when no PriceDisplay parameter is passed, and by Clear.
        /// </summary>
        private const PricingPer DefaultPriceDisplay = PricingPer.PerDay;

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;

        /// <summary>
        /// Set only in Initialize, to the fixed bounds 0 and 10000.
        /// </summary>
        [Reactive]
        public double? MinPriceSliderValue
        {
            get;
            set;
        }

        [Reactive]
        public double? MaxPriceSliderValue
        {
            get;
            set;
        }

        /// <summary>
        /// Raw entry values, which may be null; FromPrice and ToPrice are derived from them by the
        /// constructor subscriptions.
        /// </summary>
        [Reactive]
        public double? FromPriceEntryValue
        {
            get;
            set;
        }

        [Reactive]
        public double? ToPriceEntryValue
        {
            get;
            set;
        }

        /// <summary>
        /// The range Apply reads; every change is written back into the matching entry value.
        /// </summary>
        [Reactive]
        public double FromPrice
        {
            get;
            set;
        }

        [Reactive]
        public double ToPrice
        {
            get;
            set;
        }

        [Reactive]
        public List<CheckedModel>? PricingOptions
        {
            get;
            set;
        }

        [Reactive]
        public PricingPer? SelectedPricingDisplay
        {
            get;
            set;
        }
        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedPriceDisplayCommand
        {
            get;
        }

        public ReactiveCommand<Unit, Unit> ApplyCommand
        {
            get;
        }

        public ReactiveCommand<Unit, Unit> ClearCommand
        {
            get;
        }

        public PickPricingOptionsPopUpViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;

            // An empty From entry means 0 and an empty To entry means 10000; other values go
            // through Clamp with those same bounds. For example, clearing the To entry sets
            // ToPrice to 10000.
            this.WhenAnyValue(vm => vm.FromPriceEntryValue).Subscribe(minYearEntryValue => FromPrice = minYearEntryValue.HasValue
               ? minYearEntryValue.Value.Clamp(MinPriceValue, MaxPriceValue)
               : MinPriceValue)
               .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ToPriceEntryValue).Subscribe(maxYearEntryValue => ToPrice = maxYearEntryValue.HasValue
               ? maxYearEntryValue.Value.Clamp(MinPriceValue, MaxPriceValue)
               : MaxPriceValue)
               .DisposeWith(Disposal);

            // Writes the price actually used back into its entry, so a cleared To entry then shows
            // 10000. The round trip with the subscriptions above settles because reactive
            // properties notify only when their value changes.
            this.WhenAnyValue(vm => vm.FromPrice).Subscribe(fromYear => FromPriceEntryValue = fromYear)
               .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ToPrice).Subscribe(toYear => ToPriceEntryValue = toYear)
               .DisposeWith(Disposal);

            // WhenAnyValue also fires at once with the current value, while PricingOptions is
            // still null; the handler returns early for that case.
            this.WhenAnyValue(vm => vm.SelectedPricingDisplay).Subscribe(OnSelectedPriceDisplayChanged)
                                                              .DisposeWith(Disposal);

            Exceptions.Subscribe(exceptionHandler.Handle)
               .DisposeWith(Disposal);

            // All three commands share the NoCommandsIsExecuting gate, and their failures go into
            // Exceptions, which the subscription above forwards to the exception handler.
            ChangeSelectedPriceDisplayCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedPriceDisplayCommand, NoCommandsIsExecuting);
            ChangeSelectedPriceDisplayCommand.ThrownExceptions.Subscribe(Exceptions);

            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            ClearCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteClearCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(
                ChangeSelectedPriceDisplayCommand.IsExecuting,
                ApplyCommand.IsExecuting,
                ClearCommand.IsExecuting);
        }

        /// <summary>
        /// Checks only the option whose Id equals the selected PricingPer and unchecks the rest; a
        /// null selection unchecks every option. IsSelected is written only where it differs from
        /// its target value.
        /// </summary>
        private void OnSelectedPriceDisplayChanged(PricingPer? selectedPricing)
        {
            if (PricingOptions is null)
            {
                return;
            }

            foreach (var pricingOption in PricingOptions)
            {
                if (selectedPricing.HasValue && pricingOption.Id == (int)selectedPricing.Value)
                {
                    if (pricingOption.IsSelected == false)
                    {
                        pricingOption.IsSelected = true;
                    }
                }
                else
                {
                    if (pricingOption.IsSelected)
                    {
                        pricingOption.IsSelected = false;
                    }
                }
            }
        }

        private Unit ExecuteChangeSelectedPriceDisplayCommand(CheckedModel selectedPricingOption)
        {
            // Casts the option Id straight to PricingPer; the resulting change to
            // SelectedPricingDisplay re-syncs the checkmarks through
            // OnSelectedPriceDisplayChanged.
            SelectedPricingDisplay = (PricingPer)selectedPricingOption.Id;
            return Unit.Default;
        }

        private async Task ExecuteApplyCommand()
        {
            // A bound left at its limit stays unset, so applying the full 0 to 10000 range returns
            // an empty Price.
            var resultPrice = new Price();

            if (Math.Abs(FromPrice - MinPriceValue) >= double.Epsilon)
            {
                // Rounded to the nearest whole number, so 249.6 becomes 250; checked makes a value
                // outside the int range throw instead of wrapping.
                resultPrice.From = checked((int)Math.Round(FromPrice));
            }

            if (Math.Abs(ToPrice - MaxPriceValue) >= double.Epsilon)
            {
                resultPrice.To = checked((int)Math.Round(ToPrice));
            }

            // If nothing is selected, GetValueOrDefault returns the enum's zero value, which is
            // not necessarily DefaultPriceDisplay.
            var result = (price: resultPrice, pricingDisplay: SelectedPricingDisplay.GetValueOrDefault());

            // The callback is taken and cleared before the await, so a later Apply or Clear finds
            // it null and completes without calling it again.
            var dismissAction = DismissAction;

            DismissAction = null;

            await (dismissAction?.Invoke(result) ?? Task.CompletedTask);
        }

        private async Task ExecuteClearCommand()
        {
            // Resets the local state as well, then returns an unbounded Price with the default
            // display.
            FromPrice = MinPriceValue;
            ToPrice = MaxPriceValue;
            SelectedPricingDisplay = DefaultPriceDisplay;

            var result = (price: new Price(), pricingDisplay: DefaultPriceDisplay);

            var dismissAction = DismissAction;

            DismissAction = null;

            await (dismissAction?.Invoke(result) ?? Task.CompletedTask);
        }

        /// <summary>
        /// PricingOptions must be assigned before SelectedPricingDisplay; in the other order the
        /// selection handler would see a null list and leave every option unchecked.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            PricingOptions = new List<CheckedModel>
            {
                new CheckedModel { Id = 0, IsSelected = false, Name = AppResource.dayHeader },
                new CheckedModel { Id = 1, IsSelected = false, Name = AppResource.weekHeader },
                new CheckedModel { Id = 2, IsSelected = false, Name = AppResource.monthHeader }
            };

            // A missing PriceRange, or a range with a null bound, falls back to the 0 or 10000
            // limit.
            if (!parameters.TryGetValue("PriceRange", out Price? selectedPriceRange))
            {
                selectedPriceRange = null;
            }

            MinPriceSliderValue = MinPriceValue;
            MaxPriceSliderValue = MaxPriceValue;

            FromPrice = selectedPriceRange?.From ?? MinPriceValue;
            ToPrice = selectedPriceRange?.To ?? MaxPriceValue;

            FromPriceEntryValue = selectedPriceRange?.From ?? MinPriceValue;
            ToPriceEntryValue = selectedPriceRange?.To ?? MaxPriceValue;

            if (!parameters.TryGetValue("PriceDisplay", out PricingPer pricingDisplay))
            {
                pricingDisplay = DefaultPriceDisplay;
            }

            SelectedPricingDisplay = pricingDisplay;

            // The callback is optional; without it, Apply and Clear still run but report nothing.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<(Price price, PricingPer pricingDisplay)?, Task>? dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        /// <summary>
        /// Receives the chosen range and display once; it is null after the first Apply or Clear.
        /// </summary>
        public Func<(Price price, PricingPer pricingDisplay)?, Task>? DismissAction
        {
            get;
            set;
        }
    }
}
