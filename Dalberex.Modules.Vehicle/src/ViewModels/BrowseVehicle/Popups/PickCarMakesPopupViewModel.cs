/*
 * Drives a multi-select list of vehicle makes in a popup, with an extra "any" entry that stands
 * for all makes. The selection lives in a DynamicData source list. The option list is rebuilt from
 * AllVehicleMakes only when that property is reassigned, while each later change to the source
 * list just flips IsSelected on the existing options. Tapping an option runs
 * ChangeSelectedVehicleMakeCommand, which edits the source list, and ApplyCommand hands a copy of
 * the selection to the dismiss callback. Initialize fills the make list, the starting selection
 * and that callback from navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Resources;
using DynamicData;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickCarMakesPopupViewModel : ReactivePageViewModel,
                                                     IResultPageViewModel<List<BaseMake>>
    {
        /// <summary>
        /// Id of the "any" option. Make ids must differ from it, or a make would be treated as that
        /// option.
        /// </summary>
        private const int AllSelectedId = -1;
        
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService     _popUpService;
        
        /// <summary>
        /// Holds the selected makes and is what Apply returns. The options' IsSelected flags only
        /// mirror it.
        /// </summary>
        private readonly SourceList<BaseMake> _selectedVehicleMakesSource;

        public PickCarMakesPopupViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            _selectedVehicleMakesSource = new SourceList<BaseMake>();
            // The options are rebuilt only when AllVehicleMakes is reassigned, reading the
            // selection at that moment. Later selection changes are applied in place by
            // OnSelectedVehicleMakesChanged.
            this.WhenAnyValue(vm => vm.AllVehicleMakes)
                .Select(allVehicleMakes => TransformVehicleMakesToOptions(allVehicleMakes, _selectedVehicleMakesSource.Items))
                .ToPropertyEx(this, vm => vm.VehicleMakesOptions)
                .DisposeWith(Disposal);
            // Selection changes made before the make list exists are dropped here. They still take
            // effect once AllVehicleMakes is set, because the rebuild reads the current items.
            _selectedVehicleMakesSource.Connect()
                .Where(_ => AllVehicleMakes != null)
                .Subscribe(OnSelectedVehicleMakesChanged)
                .DisposeWith(Disposal);
            ChangeSelectedVehicleMakeCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedVehicleMakeCommand);
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            // Failures of ApplyCommand reach the Exceptions stream and go to the handler.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }

        [Reactive] public List<BaseMake> AllVehicleMakes { get; set; }

        public Func<List<BaseMake>, Task> DismissAction { get; set; }

        [ObservableAsProperty] public List<CheckedModel> VehicleMakesOptions { get; }

        #region Commands

        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedVehicleMakeCommand { get; }
        
        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        #endregion

        #region PropertiesTransformations

        private static List<CheckedModel> TransformVehicleMakesToOptions(
            List<BaseMake>              allVehicleMakes,
            IEnumerable<BaseMake> selectedVehicleMakes)
        {
            // With no makes, the list holds only an "any" option, already selected.
            if (allVehicleMakes is null || allVehicleMakes.Count is 0)
            {
                return new()
                       {
                           new()
                           {
                               Id = AllSelectedId, IsSelected = true, Name = AppResource.AnyHeader
                           }
                       };
            }
            
            // All makes count as selected when every make's Id appears in the selection; then only
            // "any" is checked and the makes themselves are not. Example: makes 1, 2, 3 with
            // selection {1, 3} gives any=false, 1=true, 2=false, 3=true; selection {1, 2, 3} gives
            // any=true and all three makes false.
            bool isAllSelected  = selectedVehicleMakes is not null && allVehicleMakes.All(vehicleMake => selectedVehicleMakes.Any(selectedVehicleMake => selectedVehicleMake.Id == vehicleMake.Id));
            var  anyTermOption = new CheckedModel()
                                 {
                                     Id         = AllSelectedId,
                                     IsSelected = isAllSelected,
                                     Name       = AppResource.AnyHeader
                                 };
            var vehicleMakeOptions = new List<CheckedModel>()
                                     {
                                         anyTermOption
                                     };

            anyTermOption.IsSelected = isAllSelected;
            // A make with a null Id gets option Id 0.
            vehicleMakeOptions.AddRange(allVehicleMakes
                                       .Select(vehicleMake => new CheckedModel()
                                                              {
                                                                  Id = vehicleMake.Id ?? default,
                                                                  IsSelected = isAllSelected is false && selectedVehicleMakes?.Any(selectedVehicleType => selectedVehicleType.Id == vehicleMake.Id) is true,
                                                                  Name = vehicleMake.Name
                                                              }));

            return vehicleMakeOptions;
        }
        #endregion

        #region Executions

        /// <summary>
        /// Mirrors the selection onto the existing option objects, writing IsSelected only where it
        /// differs. With an empty make list the All check is vacuously true, so "any" ends up
        /// checked.
        /// </summary>
        private void OnSelectedVehicleMakesChanged(IChangeSet<BaseMake> _)
        {
            BaseMake[]    selectedVehicleMakes = _selectedVehicleMakesSource.Items.ToArray();
            if (AllVehicleMakes.All(vt => selectedVehicleMakes.Any(svm => svm.Id == vt.Id)))
            {
                foreach (var vehicleTypeOption in VehicleMakesOptions)
                {
                    int id = vehicleTypeOption.Id;
                    if (id is AllSelectedId)
                    {
                        if (!vehicleTypeOption.IsSelected) vehicleTypeOption.IsSelected = true;
                    }
                    else if (vehicleTypeOption.IsSelected)
                    {
                        vehicleTypeOption.IsSelected = false;
                    }
                }
                
                return;
            }

            // Null make ids map to 0, matching the 0 given to such options in
            // TransformVehicleMakesToOptions. The "any" option's -1 matches here only if a make
            // has that Id.
            var selectedVehicleMakeIds = selectedVehicleMakes.Select(svt => svt.Id ?? 0).ToArray();
            
            foreach (var vehicleTypeOption in VehicleMakesOptions)
            {
                if (selectedVehicleMakeIds.Contains(vehicleTypeOption.Id))
                {
                    if (!vehicleTypeOption.IsSelected) vehicleTypeOption.IsSelected = true;
                }
                else if (vehicleTypeOption.IsSelected)
                {
                    vehicleTypeOption.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Selection rules are checked in order. Tapping "any", or tapping the only selected make,
        /// selects every make, so the selection never ends up empty. When all are selected, tapping
        /// a make narrows the selection to that make. Otherwise the tapped make is toggled, with
        /// the option's IsSelected taken as its current state. Example with makes A, B, C: all
        /// selected, tap B gives {B}; {A, B}, tap A gives {B}; {B}, tap B gives all three.
        /// </summary>
        private Unit ExecuteChangeSelectedVehicleMakeCommand(CheckedModel tappedVehicleMakeOption)
        {
            var selectedVehicleMakes = _selectedVehicleMakesSource.Items.ToArray();

            if (tappedVehicleMakeOption.Id is AllSelectedId || (selectedVehicleMakes.Length is 1 && selectedVehicleMakes[0].Id == tappedVehicleMakeOption.Id))
            {
                var remainingVehicleTypes = AllVehicleMakes
                                           .Where(vt => selectedVehicleMakes.All(svm => svm.Id != vt.Id))
                                           .ToArray();
                // Only the missing makes are added, so no make appears twice in the source list.
                _selectedVehicleMakesSource.AddRange(remainingVehicleTypes);
            }
            else if (AllVehicleMakes.All(vt => selectedVehicleMakes.Any(svm => svm.Id == vt.Id)))
            {
                // The tapped make is already in the selection here, because every make is, so
                // removing the rest leaves just that make.
                foreach (var remainingVehicleType in selectedVehicleMakes.Where(svm => svm.Id != tappedVehicleMakeOption.Id))
                {
                    _selectedVehicleMakesSource.Remove(remainingVehicleType);
                }
            }
            else if (tappedVehicleMakeOption.IsSelected)
            {
                // Removes the selected instance matched by Id, since the tapped option is not the
                // make object itself.
                _selectedVehicleMakesSource.Remove(selectedVehicleMakes.First(svm => svm.Id == tappedVehicleMakeOption.Id));
            }
            else
            {
                _selectedVehicleMakesSource.Add(AllVehicleMakes.First(svm => svm.Id == tappedVehicleMakeOption.Id));
            }

            return Unit.Default;
        }

        private async Task ExecuteApplyCommand()
        {
            // The callback is cleared before it is awaited, so a repeated Apply finds null and
            // does not call it again.
            var dismissAction = DismissAction;
            DismissAction            = null;

            if (dismissAction is not null)
            {
                // Passes a copy of the selection. When "any" is in effect, it holds every make
                // rather than being empty.
                await dismissAction(_selectedVehicleMakesSource.Items.ToList());
            }
            else
            {
                await Task.CompletedTask;
            }
        }

        #endregion

        #region Lifecycle

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The make list is set before the selection, so the selection's change set passes the
            // null filter and updates the flags. A null value becomes an empty list.
            if (parameters.TryGetValue<List<BaseMake>>("AllVehicleMakes", out var allVehicleMakes))
            {
                AllVehicleMakes = allVehicleMakes ?? new List<BaseMake>();
            }
            
            if (parameters.TryGetValue<List<BaseMake>>("SelectedVehicleMakes", out var vehicleMakes))
            {
                // A null selection adds nothing, which leaves the selection empty.
                _selectedVehicleMakesSource.AddRange(vehicleMakes ?? Enumerable.Empty<BaseMake>());
            }
            
            // The callback is read under the key that the popup service defines.
            if (parameters.TryGetValue<Func<List<BaseMake>, Task>>(_popUpService.DismissActionKey, out var dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        #endregion
    }
}
