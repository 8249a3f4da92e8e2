/*
 * Backs a pop-up for choosing transmission types from two checkable options. It returns one
 * TransmissionType value, which can also be Both or Default, through a callback supplied by the
 * caller. Initialize builds the option list and reads the current type and the callback from
 * navigation parameters. Tapping an option runs ChangeTransmissionSelectionCommand, which folds
 * the tapped option into SelectedTransmissionType. ApplyCommand then passes that value to the
 * callback once.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickTransmissionTypesPopUpViewModel : ReactivePageViewModel, IResultPageViewModel<TransmissionType?>
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;

        public PickTransmissionTypesPopUpViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            ChangeTransmissionSelectionCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedPriceDisplayCommand);
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            // Errors pushed into Exceptions, including those from ApplyCommand, go to the
            // exception handler.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }


        [Reactive]
        public List<CheckedModel>? TransmissionTypes
        {
            get;
            set;
        }

        [Reactive]
        public TransmissionType? SelectedTransmissionType
        {
            get;
            set;
        }

        public ReactiveCommand<CheckedModel, Unit> ChangeTransmissionSelectionCommand
        {
            get;
        }

        public ReactiveCommand<Unit, Unit> ApplyCommand
        {
            get;
        }

        private void OnSelectedTransmissionTypeChanged(TransmissionType? selectedTransmissionType)
        {
            if (TransmissionTypes is null)
            {
                return;
            }

            foreach (var transmission in TransmissionTypes)
            {
                if (selectedTransmissionType.HasValue && (
                       (transmission.Id == (int)selectedTransmissionType.Value) ||
                       (selectedTransmissionType.Value == TransmissionType.Both)))
                {
                    if (transmission.IsSelected == false)
                    {
                        transmission.IsSelected = true;
                    }
                }
                else
                {
                    if (transmission.IsSelected)
                    {
                        transmission.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Combines the current selection with the tapped option and stores the result in
        /// SelectedTransmissionType.
        /// </summary>
        private Unit ExecuteChangeSelectedPriceDisplayCommand(CheckedModel selectedTransmissionTypeOption)
        {
            // Option Ids are cast directly to TransmissionType, so the Ids in the list have to
            // match the enum values.
            var idCurrentlyBeingSelected = (TransmissionType)selectedTransmissionTypeOption.Id;

            // From null or Default, the tapped type becomes the selection. From Both, tapping
            // Automatic leaves Manual and tapping Manual leaves Automatic; any other Id keeps
            // Both. From a single type, tapping it again gives Default and tapping the other gives
            // Both. For example, with Automatic selected, tapping Manual gives Both, and tapping
            // Manual again gives Automatic.
            SelectedTransmissionType = SelectedTransmissionType switch
            {
                null => (TransmissionType)selectedTransmissionTypeOption.Id,
                TransmissionType.Default => (TransmissionType)selectedTransmissionTypeOption.Id,
                TransmissionType.Both => (TransmissionType)((idCurrentlyBeingSelected) switch
                {
                    TransmissionType.Automatic => (int)TransmissionType.Manual,
                    TransmissionType.Manual => (int)TransmissionType.Automatic,
                    _ => (int)SelectedTransmissionType,
                }),
                _ => (selectedTransmissionTypeOption.Id == (int?)SelectedTransmissionType)
                    ? TransmissionType.Default
                    : TransmissionType.Both
            };
            return Unit.Default;
        }

        private async Task ExecuteApplyCommand()
        {
            // The callback is taken and cleared before the await, so a second Apply calls nothing.
            // A null selection is sent as Default.
            var dismissAction = DismissAction;

            DismissAction = null;

            await (dismissAction?.Invoke(SelectedTransmissionType.HasValue ? (TransmissionType)SelectedTransmissionType : TransmissionType.Default) ?? Task.CompletedTask);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The handler casts these Ids to TransmissionType.
            TransmissionTypes = new List<CheckedModel>
            {
                new CheckedModel { Id = 1, Name = AppResource.manual, IsSelected = false },
                new CheckedModel { Id = 0, Name = AppResource.automatic, IsSelected = false }
            };

            // Without a TransmissionType parameter the selection keeps its current value, which is
            // null on a new instance.
            if (parameters.TryGetValue("TransmissionType", out TransmissionType transmissionType))
            {
                SelectedTransmissionType = transmissionType;
            }

            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<TransmissionType?, Task>? dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        /// <summary>
        /// Set from navigation parameters; the first Apply consumes and clears it.
        /// </summary>
        public Func<TransmissionType?, Task>? DismissAction
        {
            get;
            set;
        }
    }
}
