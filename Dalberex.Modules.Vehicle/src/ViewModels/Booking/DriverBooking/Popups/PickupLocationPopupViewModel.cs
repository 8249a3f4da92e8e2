/*
 * Backs a popup in which the driver chooses between the car's own location and another location,
 * and the answer is reported through a dismiss callback. Initialize reads the callback, stored
 * under the popup service's key, and the CarDeliveryType. The delivery type sets the title. Each
 * apply command takes the callback, clears it and invokes it, with true for the car location and
 * false for another location.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking.Popups
{
    public sealed class PickupLocationPopupViewModel : ReactivePageViewModel, IResultPageViewModel<bool?>
    {
        /// <summary>
        /// This is used only to look up the key under which the dismiss callback is passed.
        /// </summary>
        private readonly IPopUpService _popUpService;
        
        [Reactive]
        public CarDeliveryType CarDeliveryType { get; set; }
        
        public ReactiveCommand<Unit, Unit> ApplyCarLocationCommand { get; }
        public ReactiveCommand<Unit, Unit> ApplyOtherLocationCommand { get; }
        
        public PickupLocationPopupViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IPopUpService popUpService) : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;

            this.WhenAnyValue(vm => vm.CarDeliveryType)
                .Select(carDeliveryType =>
                {
                    // None and Both share the generic title text, and any other value gives a null
                    // title.
                    return carDeliveryType switch
                    {
                        CarDeliveryType.None => AppResource.chooseCarLocationText,
                        CarDeliveryType.Pickup => AppResource.choosePickupLocation,
                        CarDeliveryType.DropOff => AppResource.chooseDroppOffLocation,
                        CarDeliveryType.Both => AppResource.chooseCarLocationText,
                        _ => null
                    };
                })
                .Subscribe(title => { Title = title; })
                .DisposeWith(Disposal);
            
            ApplyCarLocationCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCarLocationCommand, NoCommandsIsExecuting, Exceptions);
            ApplyOtherLocationCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteApplyOtherLocationCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(
                ApplyCarLocationCommand.IsExecuting,
                ApplyOtherLocationCommand.IsExecuting);
        }
        
        private async Task ExecuteApplyCarLocationCommand()
        {
            // DismissAction is cleared before it is invoked, so a repeated tap finds null and the
            // callback runs at most once across both commands.
            var dismissAction = DismissAction;
            DismissAction = null;
            // With no callback, this awaits a completed task and nothing happens.
            await (dismissAction?.Invoke(true) ?? Task.CompletedTask);
        }

        private async Task ExecuteApplyOtherLocationCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(false) ?? Task.CompletedTask);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If the key is absent, DismissAction keeps its current value.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<bool?, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }
            
            if (parameters.TryGetValue(nameof(CarDeliveryType), out CarDeliveryType carDeliveryType))
            {
                CarDeliveryType = carDeliveryType;
            }
        }
        
        /// <summary>
        /// This is the result callback for IResultPageViewModel&lt;bool?&gt;. It becomes null once
        /// either apply command has run.
        /// </summary>
        public Func<bool?, Task> DismissAction { get; set; }
    }
}
