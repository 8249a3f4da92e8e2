/*
 * Backs a time-picker popup that receives its starting time, a picker type and a caller-supplied
 * command through navigation parameters in Initialize. On confirm, ExecuteConfirmCommand passes
 * the chosen Time to that command and then closes the popup. The caller therefore gets the value
 * through its own command, not through navigation results. Errors raised by the reactive command
 * flow into Exceptions, where the injected IExceptionHandler handles them.
 */
using System;
using System.Windows.Input;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Extensions;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Dalberex.Modules.Vehicle.Enums;

namespace Dalberex.Modules.Vehicle.ViewModels.Calendar.Popups
{
    public sealed class TripTimePickerPopupViewModel : ReactivePageViewModel
    {

        [Reactive] public TimePickerTypes PickerType { get; set; }

        [Reactive] public TimeSpan Time { get; set; }


        /// <summary>
        /// Set from the "ConfirmCommand" parameter and stays null when that parameter is absent.
        /// </summary>
        public ICommand UserConfirmCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ConfirmCommand { get; }

        public TripTimePickerPopupViewModel(
           INavigationService navigationService,
             IExceptionHandler exceptionHandler,
             IPageDialogService pageDialogService,
             ICultureManager cultureManager
            )
            : base(navigationService, cultureManager)
        {



            // The subscription is tied to Disposal, so it ends when the view model is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // NoCommandsIsExecuting is its can-execute signal and Exceptions receives its errors.
            ConfirmCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteConfirmCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(
                ConfirmCommand.IsExecuting
            );
        }

        /// <summary>
        /// Order matters: the caller's command gets Time before GoBackAsync closes the popup.
        /// </summary>
        private async Task ExecuteConfirmCommand()
        {

            UserConfirmCommand.TryExecuteCommand(Time);
            await NavigationService.GoBackAsync();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Each parameter is optional, and a missing one leaves its property at the default;
            // for example, Time stays TimeSpan.Zero without "PreviousTime".
            if (parameters.TryGetValue("PreviousTime",out TimeSpan data))
            {
                Time = data;
            }

        
             if (parameters.TryGetValue("PickerType", out TimePickerTypes TimePickertypeParam))
            {
                PickerType = TimePickertypeParam;
            }
            if (parameters.TryGetValue("ConfirmCommand", out Command ConfirmCommand))
            {
                UserConfirmCommand = ConfirmCommand;
            }

        }


    }
}
