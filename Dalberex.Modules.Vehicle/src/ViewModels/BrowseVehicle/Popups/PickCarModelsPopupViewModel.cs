/*
 * Drives a popup where the user picks vehicle models from the makes already chosen and returns the
 * picks through a dismiss callback. Navigation parameters supply the chosen makes, the full model
 * list, any earlier picks and the callback. The makes and model list build a flat row list: an
 * "Any" row, one header per chosen make, and one row per model of that make. The selection itself
 * lives in a SourceList. Taps change that list, and each change rewrites the check flags on the
 * existing rows instead of rebuilding them. When every model is picked, only the "Any" row shows
 * as checked, and applying passes a copy of the selection to the callback.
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
using DynamicData;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Dalberex.Common.Models.VehicleLookupsModels;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickCarModelsPopupViewModel : ReactivePageViewModel, IResultPageViewModel<List<VehicleModel>>
    {
        /// <summary>
        /// These mark the kind of each row: the "Any" row, a make header, or a model row whose
        /// model code is carried in IdString.
        /// </summary>
        private const int AllSelectedId = -1;
        private const int HeaderId = -2;
        private const int NormalOptionId = +1;

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;
        /// <summary>
        /// Holds the picked models and is the only selection state; every row's check flag is
        /// derived from it.
        /// </summary>
        private readonly SourceList<VehicleModel> _selectedVehicleModelsSource;
        private readonly List<CheckedModel> _checkedModels;

        private List<BaseMake> _selectedVehicleMakes;
        private List<VehicleModel> _allVehicleModels;

        public PickCarModelsPopupViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            _selectedVehicleModelsSource = new SourceList<VehicleModel>();
            // This fires on subscription and whenever either property is set, so setting the makes
            // or the models replaces the whole row list. The selection is read as a snapshot at
            // that moment.
            this.WhenAnyValue(vm => vm.SelectedVehicleMakes, vm => vm.AllVehicleModels)
                .Select(changed => TransformVehicleModelsToOptions(changed.Item1, changed.Item2, _selectedVehicleModelsSource.Items))
                .ToPropertyEx(this, vm => vm.VehicleModelsOptions)
                .DisposeWith(Disposal);
            // Changes are dropped while AllVehicleModels is null because the flag update
            // enumerates it, so picks added before the model list is set never reach the rows.
            _selectedVehicleModelsSource.Connect()
                .Where(_ => AllVehicleModels != null)
                .Subscribe(OnSelectedVehicleMakesChanged)
                .DisposeWith(Disposal);
            ChangeSelectedVehicleModelCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedVehicleModelCommand);
            // Faults from the apply task flow into Exceptions, which the next line routes to the
            // exception handler.
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }

        [Reactive] public List<BaseMake> SelectedVehicleMakes { get => _selectedVehicleMakes; set => this.RaiseAndSetIfChanged(ref _selectedVehicleMakes, value); }

        [Reactive] public List<VehicleModel> AllVehicleModels { get => _allVehicleModels; set => this.RaiseAndSetIfChanged(ref _allVehicleModels, value); }

        [ObservableAsProperty]
        public List<CheckedModel>? VehicleModelsOptions { get; }

        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedVehicleModelCommand { get; }
        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        private static List<CheckedModel> TransformVehicleModelsToOptions(List<BaseMake>? selectedVehicleMakes, List<VehicleModel>? allVehicleModels, IEnumerable<VehicleModel>? selectedVehicleModels)
        {
            // Missing or empty makes or models yield a single, already checked "Any" row.
            if (selectedVehicleMakes is not { Count: > 0 } ||
                allVehicleModels is not { Count: > 0 })
            {
                return new List<CheckedModel>
                {
                    new()
                    {
                        Id = AllSelectedId,
                        IsSelected = true,
                        Name = AppResource.AnyHeader
                    }
                };
            }

            bool? isAnyMakeSelected = null;

            // Picked models are matched to the full list by model code only.
            if (selectedVehicleModels is not null)
                isAnyMakeSelected = allVehicleModels.All(vehicleModel => selectedVehicleModels.Any(selectedVehicleModel => selectedVehicleModel.ModelCode == vehicleModel.ModelCode));

            var anySectionOption = new CheckedModel
            {
                Id = AllSelectedId,
                IsSelected = isAnyMakeSelected == true,
                Name    = AppResource.AnyHeader
            };

            var vehicleModelsOptions = new List<CheckedModel>
            {
                anySectionOption
            };

            anySectionOption.IsSelected = isAnyMakeSelected == true;

            // Groups follow the order in which each make code first appears in the model list, and
            // models of makes not chosen are left out entirely.
            foreach (var vehicleModelsGroup in allVehicleModels.GroupBy(vehicleModel => vehicleModel.MakeCode))
            {
                var vehicleMake = selectedVehicleMakes.FirstOrDefault(vehicleMake => vehicleMake.MakeCode == vehicleModelsGroup.Key);

                if (vehicleMake is null)
                    continue;

                vehicleModelsOptions.Add(new CheckedModel
                {
                    Id = HeaderId,
                    IsSelected = false,
                    Name = vehicleMake.Name
                });

                // Model rows always start unchecked here; their flags are set later by
                // OnSelectedVehicleMakesChanged.
                vehicleModelsOptions.AddRange(vehicleModelsGroup.Select(vehicleModel =>
                                                                            new CheckedModel
                                                                            {
                                                                                Id = NormalOptionId,
                                                                                IdString = vehicleModel.ModelCode,
                                                                                IsSelected = false,
                                                                                Name = vehicleModel.ModelName
                                                                            }));
            }

            return vehicleModelsOptions;
        }

        /// <summary>
        /// Recomputes every row flag from the whole current selection, so the contents of the
        /// change set are never used.
        /// </summary>
        private void OnSelectedVehicleMakesChanged(IChangeSet<VehicleModel> allVehicleModelsChangeSet)
        {
            var selectedVehicleModels = _selectedVehicleModelsSource.Items.ToArray();

            // If all the vehicle models are selected, the AnyModels option should be selected
            if (AllVehicleModels.All(vm => selectedVehicleModels.Any(svm => svm.MakeCode == vm.MakeCode && svm.ModelCode == vm.ModelCode)))
            {
                // A full selection is shown as the "Any" row alone, with headers and model rows
                // cleared. The check above matches on both make and model code, and it also passes
                // for an empty model list. Each flag is written only when its value differs.
                foreach (var checkBoxModel in VehicleModelsOptions)
                {
                    switch (checkBoxModel.Id)
                    {
                        case HeaderId:
                            if (checkBoxModel.IsSelected)
                                checkBoxModel.IsSelected = false;
                            break;

                        case AllSelectedId:
                            if (!checkBoxModel.IsSelected)
                                checkBoxModel.IsSelected = true;
                            break;

                        default:
                            if (checkBoxModel.IsSelected)
                                checkBoxModel.IsSelected = false;
                            break;
                    }
                }

                return;
            }

            // Example: with models A1, A2 and B1 and only A1 picked, the A1 row is checked and
            // every other row, "Any" included, is unchecked.
            var selectedVMCodes = selectedVehicleModels.Select(svm => svm.ModelCode).ToArray();

            foreach (var vehicleModelOption in VehicleModelsOptions)
            {
                if (selectedVMCodes.Contains(vehicleModelOption.IdString))
                {
                    if (!vehicleModelOption.IsSelected)
                        vehicleModelOption.IsSelected = true;

                    continue;
                }

                if (vehicleModelOption.IsSelected)
                    vehicleModelOption.IsSelected = false;
            }
        }

        /// <summary>
        /// Applies a tap to the selection list only; the row flags follow through the selection
        /// subscription.
        /// </summary>
        private Unit ExecuteChangeSelectedVehicleModelCommand(CheckedModel? tappedVehicleModelOption)
        {
            var selectedVehicleModels = _selectedVehicleModelsSource.Items.ToArray();

            // Tapping "Any", or tapping the only picked model, adds every model not yet picked. A
            // tap therefore never empties the selection; it falls back to all models instead.
            // Tapping "Any" when everything is already picked adds nothing.
            if (tappedVehicleModelOption.Id is AllSelectedId ||
                (selectedVehicleModels.Length == 1 &&
                 selectedVehicleModels[0].ModelCode == tappedVehicleModelOption.IdString))
            {
                var allVehicleModelsToAdd = (AllVehicleModels ?? new List<VehicleModel>())
                                           .Where(vm => selectedVehicleModels
                                                           .All(svm => svm.MakeCode != vm.MakeCode ||
                                                                       svm.ModelCode != vm.ModelCode))
                                           .ToArray();

                _selectedVehicleModelsSource.AddRange(allVehicleModelsToAdd);

                return Unit.Default;
            }

            if (tappedVehicleModelOption.Id is HeaderId)
                return Unit.Default;

            // Here both make and model code must match, unlike the code-only lookups further down.
            var areAllMakesSelected = AllVehicleModels.All(vm => selectedVehicleModels
                                                                .Any(svm => svm.MakeCode == vm.MakeCode &&
                                                                            svm.ModelCode == vm.ModelCode));

            // When everything is picked, tapping a model narrows the selection to that model. With
            // A1, A2 and B1 picked, tapping A2 removes A1 and B1 and leaves only A2.
            if (areAllMakesSelected)
            {
                var vehicleModelsToRemove = selectedVehicleModels.Where(svm => svm.ModelCode != tappedVehicleModelOption.IdString);

                foreach (var vehicleModel in vehicleModelsToRemove)
                    _selectedVehicleModelsSource.Remove(vehicleModel);

                return Unit.Default;
            }

            // Otherwise the row's current flag decides the toggle. A checked row removes the first
            // picked model with that code, and an unchecked row adds the first model in the full
            // list with that code.
            if (tappedVehicleModelOption.IsSelected)
            {
                _selectedVehicleModelsSource.Remove(selectedVehicleModels.First(svm => svm.ModelCode == tappedVehicleModelOption.IdString));
                return Unit.Default;
            }

            _selectedVehicleModelsSource.Add(AllVehicleModels.First(svm => svm.ModelCode == tappedVehicleModelOption.IdString));

            return Unit.Default;
        }

        private async Task ExecuteApplyCommand()
        {
            // The callback is cleared before it runs, so a second apply does not invoke it again.
            // It receives a new list copied from the selection, and with no callback the command
            // just completes.
            var dismissAction = DismissAction;
            DismissAction = null;

            await (dismissAction?.Invoke(_selectedVehicleModelsSource.Items.ToList())
                ?? Task.CompletedTask);
        }

        /// <summary>
        /// The makes and models are set before earlier picks are added, so the selection
        /// subscription sees a non-null model list and checks the matching rows.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("SelectedVehicleMakes", out List<BaseMake>? selectedVehicleMakes))
                SelectedVehicleMakes = selectedVehicleMakes;

            if (parameters.TryGetValue("AllVehicleModels", out List<VehicleModel>? allVehicleModels))
                AllVehicleModels = allVehicleModels;

            if (parameters.TryGetValue("SelectedVehicleModels", out List<VehicleModel>? selectedVehicleModels))
                _selectedVehicleModelsSource.AddRange(selectedVehicleModels ?? Enumerable.Empty<VehicleModel>());

            // The callback is stored under a key supplied by the popup service, not under a fixed
            // string like the other parameters.
            if (parameters.TryGetValue<Func<List<VehicleModel>, Task>>(_popUpService.DismissActionKey, out var dismissAction))
                DismissAction = dismissAction;
        }

        /// <summary>
        /// Set from navigation parameters and consumed at most once by ApplyCommand.
        /// </summary>
        public Func<List<VehicleModel>, Task>? DismissAction { get; set; }
    }
}
