/*
 * Backs a popup where the user checks vehicle types, with an extra "Select all" entry at the top
 * of the list. Initialize receives all types, the preselected types and a dismiss callback, and
 * setting AllVehicleTypes rebuilds the option list from the current selection. Taps go through
 * ChangeSelectedVehicleTypeCommand, which edits only the selection source. The source's change
 * stream then updates the IsSelected flags on the existing options in place. ApplyCommand hands a
 * copy of the selection to the dismiss callback once.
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
    public sealed class PickCarTypePopupViewModel : ReactivePageViewModel, IResultPageViewModel<List<VehicleType>>
    {
        #region Members
        /// <summary>
        /// The unique value used for identifying the "Select all" checkbox.
        /// </summary>
        private const int AllSelectedId = -1;

        private readonly ICultureManager _cultureManager;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;
        /// <summary>
        /// Holds the current selection; the options mirror this source, and the command changes the
        /// source rather than the options.
        /// </summary>
        private readonly SourceList<VehicleType> _selectedVehicleTypesSource;
        private          List<VehicleType>       _allVehicleTypes;
        /// <summary>
        /// Rebuilt only when AllVehicleTypes changes; later selection changes mutate the same
        /// CheckedModel instances instead of producing a new list.
        /// </summary>
        private          ObservableAsPropertyHelper<List<CheckedModel>> _vehicleTypesOptionsHelper;

        public PickCarTypePopupViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _cultureManager = cultureManager;
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            _selectedVehicleTypesSource = new SourceList<VehicleType>();
            // WhenAnyValue also emits the current value at once, so before Initialize the options
            // contain just the "Select all" entry built from a null list.
            _vehicleTypesOptionsHelper = this.WhenAnyValue(vm => vm.AllVehicleTypes)
                .Select(TransformAllVehicleTypesToOptions)
                .ToProperty(this, nameof(VehicleTypesOptions));
            // Changes arriving while AllVehicleTypes is null are dropped here, because the handler
            // needs both the full list and the built options.
            _selectedVehicleTypesSource.Connect()
                .Where(_ => AllVehicleTypes != null)
                .Subscribe(OnSelectedVehicleTypesChanged)
                .DisposeWith(Disposal);
            ChangeSelectedVehicleTypeCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedVehicleTypeCommand);
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            // Routes errors collected in Exceptions, which is also passed to the apply command
            // above, to the exception handler.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }

        #endregion

        #region Properties
        public bool IsRightToLeft => _cultureManager.CurrentCulture.TextInfo.IsRightToLeft;

        /// <summary>
        /// Gets or sets a list containing all vehicle types.
        /// </summary>
        [Reactive]
        public List<VehicleType> AllVehicleTypes
        {
            // Setting this, for example from Initialize, triggers a rebuild of VehicleTypesOptions
            // through the subscription in the constructor.
            get => _allVehicleTypes;
            set => this.RaiseAndSetIfChanged(ref _allVehicleTypes, value);
        }

        /// <summary>
        /// Gets a list containing all pickable vehicle type options with their selection status.
        /// </summary>
        [ObservableAsProperty]
        public List<CheckedModel> VehicleTypesOptions => _vehicleTypesOptionsHelper?.Value;

        /// <summary>
        /// Gets a command to change the selected vehicle type and updates the corresponding selected vehicle types source accordingly.
        /// </summary>
        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedVehicleTypeCommand { get; }

        /// <summary>
        /// Gets a command to apply the selected vehicle types.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Transforms a list of vehicle types to a list of pickable vehicle type options with their selection status.
        /// </summary>
        /// <param name="allVehicleTypes">The list containing all vehicle types.</param>
        /// <param name="selectedVehicleTypes">The list containing the selected vehicle types.</param>
        /// <returns>A list of pickable vehicle type options with their selection status.</returns>
        private static List<CheckedModel> TransformVehicleTypesToOptions(List<VehicleType> allVehicleTypes,
            IEnumerable<VehicleType> selectedVehicleTypes)
        {
            // The "Select all" entry is always first in the returned list, even when there are no
            // vehicle types.
            var allSelectionModel = new CheckedModel
            {
                Id         = AllSelectedId,
                IsSelected = false,
                Name       = AppResource.selectAll,
                ImageUrl   = "select_all_black_icon"
            };
            var vehicleTypeOptions = new List<CheckedModel>
            {
                allSelectionModel
            };

            if (allVehicleTypes == null || allVehicleTypes.Count == 0)
            {
                return vehicleTypeOptions;
            }

            // Types are matched by ShapeId, not by reference. With all types {1, 2}: selected {1,
            // 2} checks only "Select all" and leaves 1 and 2 unchecked; selected {1} leaves
            // "Select all" unchecked and checks only 1. A null selection counts as nothing
            // selected.
            bool isAllSelected = selectedVehicleTypes is not null && allVehicleTypes.All(vehicleType => selectedVehicleTypes.Any(selectedVehicleType => selectedVehicleType.ShapeId == vehicleType.ShapeId));
                
            allSelectionModel.IsSelected = isAllSelected;

            if (allVehicleTypes is not null && allVehicleTypes.Count > 0)
            {
                vehicleTypeOptions.AddRange
                (allVehicleTypes.Select
                  (vehicleType =>
                   {
                       // Each option takes its Id from ShapeId, which is how the command and the
                       // change handler find the matching type later.
                       return new CheckedModel
                              {
                                  Id = vehicleType.ShapeId,
                                  ImageUrl = vehicleType.imageUrl,
                                  IsSelected = !isAllSelected && (selectedVehicleTypes?.Any(selectedVehicleType => selectedVehicleType.ShapeId == vehicleType.ShapeId) ?? false),
                                  Name = vehicleType.ShapeName
                              };
                   }
                  )
                );
            }
            
            return vehicleTypeOptions;
        }

        /// <summary>
        /// Handles the selected vehicle types are changed.
        /// </summary>
        /// <param name="changeSet">The change set of the selected vehicle types.</param>
        private void OnSelectedVehicleTypesChanged(IChangeSet<VehicleType> changeSet)
        {
            // Snapshot of the selection, so the checks below all use one set of items.
            var selectedVehicleTypes = _selectedVehicleTypesSource.Items.ToArray();
            // With an empty AllVehicleTypes, All returns true and every option is marked selected.
            bool isAllSelected = AllVehicleTypes.All(vt => selectedVehicleTypes.Any(svt => svt.ShapeId == vt.ShapeId));

            // When every type is selected, all options including "Select all" are checked; unlike
            // the initial build, the individual entries stay checked too.
            if (isAllSelected)
            {
                foreach (var vehicleTypeOption in VehicleTypesOptions.Where(vehicleTypeOption => !vehicleTypeOption.IsSelected))
                {
                    vehicleTypeOption.IsSelected = true;
                }

                return;
            }

            // In the partial case the "Select all" entry (Id -1) is normally not among these ids,
            // so the loop unchecks it; each flag is written only when it differs from the target
            // value.
            var selectedShapeIds = selectedVehicleTypes.Select(svt => svt.ShapeId).ToArray();

            foreach (var vehicleTypeOption in VehicleTypesOptions)
            {
                if (selectedShapeIds.Contains(vehicleTypeOption.Id))
                {
                    if (!vehicleTypeOption.IsSelected)
                    {
                        vehicleTypeOption.IsSelected = true;
                    }
                }
                else if (vehicleTypeOption.IsSelected)
                {
                    vehicleTypeOption.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Executes change the select vehicle type action.
        /// </summary>
        /// <param name="tappedVehicleTypeOption">The tapped selection model.</param>
        private Unit ExecuteChangeSelectedVehicleTypeCommand(CheckedModel tappedVehicleTypeOption)
        {
            // Decisions use the selection as it was before this tap; each branch edits the source,
            // which then updates the option flags through OnSelectedVehicleTypesChanged.
            var selectedVehicleTypes = _selectedVehicleTypesSource.Items.ToArray();

            // Tapping "Select all", or tapping the only selected type, adds every missing type, so
            // a tap does not leave the selection empty. Example: all {A, B, C}, selected {A}, tap
            // A gives {A, B, C}.
            if (tappedVehicleTypeOption.Id == AllSelectedId ||
                selectedVehicleTypes.Length == 1 && selectedVehicleTypes[0].ShapeId == tappedVehicleTypeOption.Id)
            {
                var allUnSelectedVehicleTypes = AllVehicleTypes.Where
                    (vt => selectedVehicleTypes.All(svt => svt.ShapeId != vt.ShapeId))
                                                               .ToArray();

                _selectedVehicleTypesSource.AddRange(allUnSelectedVehicleTypes);
            }
            else
            {
                // True when every type is currently selected, whichever option was tapped.
                bool isTappedModelSelected = AllVehicleTypes.All
                    (vt => selectedVehicleTypes.Any(svt => svt.ShapeId == vt.ShapeId));

                // From a full selection, a tap narrows the selection to just the tapped type: all
                // {A, B, C} selected, tap B gives {B}.
                if (isTappedModelSelected)
                {
                    foreach (var toBeRemovedVehicleType in 
                             selectedVehicleTypes.Where(svt => svt.ShapeId != tappedVehicleTypeOption.Id))
                    {
                        _selectedVehicleTypesSource.Remove(toBeRemovedVehicleType);
                    }
                }
                else if (tappedVehicleTypeOption.IsSelected)
                {
                    // Relies on the option's IsSelected flag matching the source; First throws if
                    // the tapped id is not in the selection.
                    _selectedVehicleTypesSource.Remove
                        (selectedVehicleTypes.First(svt => svt.ShapeId == tappedVehicleTypeOption.Id));
                }
                else
                {
                    // Adds the instance from AllVehicleTypes, so the tapped id must exist there or
                    // First throws.
                    _selectedVehicleTypesSource.Add(AllVehicleTypes.First(svt => svt.ShapeId == tappedVehicleTypeOption.Id));
                }
            }

            return Unit.Default;
        }

        /// <summary>
        /// Executes the apply action.
        /// </summary>
        private async Task ExecuteApplyCommand()
        {
            // The callback is cleared before awaiting, so a repeated apply finds null and
            // completes without invoking it again.
            var dismissAction = DismissAction;
            DismissAction = null;

            // Passes a new list built from the selection at this moment; with no callback set, the
            // command just completes.
            await (dismissAction?.Invoke(_selectedVehicleTypesSource.Items.ToList()) ?? Task.CompletedTask);
        }

        /// <inheritdoc />
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // AllVehicleTypes is set before the selection is added, so the options already exist
            // when the preselected types reach OnSelectedVehicleTypesChanged. A null value becomes
            // an empty list; if the key is missing the list stays null and the constructor's
            // filter ignores selection changes.
            if (parameters.TryGetValue(nameof(AllVehicleTypes), out List<VehicleType> allVehicleTypes))
            {
                AllVehicleTypes = allVehicleTypes ?? new List<VehicleType>();
            }

            // This key is a literal string, unlike the nameof key used for AllVehicleTypes above.
            if (parameters.TryGetValue("SelectedVehicleTypes", out List<VehicleType> selectedVehicleTypes))
            {
                _selectedVehicleTypesSource.AddRange(selectedVehicleTypes ?? Enumerable.Empty<VehicleType>());
            }

            // The key comes from the popup service; the stored callback is the one ApplyCommand
            // invokes.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<List<VehicleType>, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        /// <inheritdoc />
        public Func<List<VehicleType>, Task> DismissAction { get; set; }

        /// <summary>
        /// Reads the current selection, so a rebuild of the options keeps the types that are
        /// already selected.
        /// </summary>
        private List<CheckedModel> TransformAllVehicleTypesToOptions(List<Dalberex.Common.Models.VehicleLookupsModels.VehicleType> allVehicleTypes)
        {
            return TransformVehicleTypesToOptions(allVehicleTypes, _selectedVehicleTypesSource.Items);
        }

        #endregion
    }
}
