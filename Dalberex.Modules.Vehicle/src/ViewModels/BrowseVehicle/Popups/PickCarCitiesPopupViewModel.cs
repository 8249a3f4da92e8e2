/*
 * View model for a city-picking popup that keeps a reactive list of the selected cities and shows
 * them as checkable options: an "Any" entry followed by one entry per city. Initialize receives
 * the full city list, the preselected cities and a dismiss callback from the navigation
 * parameters. Whenever the full list changes, the options are rebuilt from the current selection;
 * when only the selection changes, the IsSelected flags of the existing options are updated in
 * place. Taps run through ChangeSelectedCityCommand, which edits the selection. ApplyCommand hands
 * the final selection to the dismiss callback once.
 */
using System;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Resources;
using DynamicData;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services.Dialogs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickCarCitiesPopupViewModel : ReactivePageViewModel, IResultPageViewModel<List<CityAreas>>
    {
        #region Constants

        /// <summary>
        /// Id of the "Any" option. Its IdString is "-1", which no city code is expected to match.
        /// </summary>
        private const int AllSelectedId = -1;
        /// <summary>
        /// Every city option shares this Id, so cities are told apart only by IdString, which holds
        /// the CityCode.
        /// </summary>
        private const int NormalOptionId = 1;

        #endregion

        #region Private Readonly Fields

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;

        private readonly SourceList<CityAreas> _selectedCitiesSource;

        public PickCarCitiesPopupViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            _selectedCitiesSource = new SourceList<CityAreas>();
            // WhenAnyValue emits the current value at once, so the options list exists from
            // construction. While AllCities is still null, it holds only the "Any" entry.
            this.WhenAnyValue(vm => vm.AllCities)
                .Select(CreateCitiesOptions)
                .ToPropertyEx(this, vm => vm.CitiesOptions)
                .DisposeWith(Disposal);
            // The change handler enumerates AllCities, so selection changes are ignored until the
            // full list has been set.
            _selectedCitiesSource.Connect()
                .Where(_ => AllCities != null)
                .Subscribe(OnSelectedVehicleMakesChanged)
                .DisposeWith(Disposal);
            ChangeSelectedCityCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedCityCommand);
            // It is given Exceptions, the same stream the next line forwards to the injected
            // exception handler.
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }

        #endregion
        
        #region Private Fields

        private readonly List<CheckedModel> _allCarTypesCheckableOptions = new List<CheckedModel>();

        #endregion

        #region Reactive Properties

        [Reactive] public List<CityAreas> AllCities { get; set; }

        [ObservableAsProperty] public List<CheckedModel> CitiesOptions { get; }

        #endregion

        #region Public Properties

        public Func<List<CityAreas>, Task> DismissAction { get; set; }

        #endregion

        #region Reaction Commands

        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedCityCommand { get; }
        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        #endregion

        #region Reaction Commands Execution

        /// <summary>
        /// Builds the option list. When every city is selected, only "Any" is checked. Example:
        /// cities A, B, C with A, B, C selected gives Any=true and A=B=C=false; with only A
        /// selected it gives Any=false and A=true.
        /// </summary>
        private static List<CheckedModel> TransformCitiesToOptions(List<CityAreas> allCities,
            IEnumerable<CityAreas> selectedCities)
        {
            // A null or empty city list yields a single, already checked "Any" option.
            if (allCities is null || allCities.Count == 0)
                return new List<CheckedModel>
                {
                    new CheckedModel()
                    {
                        Id = AllSelectedId,
                        IdString = AllSelectedId.ToString(),
                        IsSelected = true,
                        Name = AppResource.AnyHeader
                    }
                };

            // Matching is by CityCode, not by reference. A null selection never counts as all
            // selected.
            var isAllSelected = selectedCities != null &&
                                allCities.All(city => selectedCities.Any(selectedVehicleMake =>
                                    selectedVehicleMake.CityCode == city.CityCode));

            var initialUnTippableOption = new CheckedModel()
            {
                Id = AllSelectedId,
                IdString = AllSelectedId.ToString(),
                IsSelected = isAllSelected,
                Name = AppResource.AnyHeader
            };

            var allOptions = new List<CheckedModel>() { initialUnTippableOption };

            initialUnTippableOption.IsSelected = isAllSelected;
            
            allOptions.AddRange(allCities.Select(vehicleMake => new CheckedModel()
            {
                Id = NormalOptionId,
                IdString = vehicleMake.CityCode,
                IsSelected = !isAllSelected && (selectedCities?.Any(selectedVehicleType =>
                    selectedVehicleType.CityCode == vehicleMake.CityCode) ?? false),
                Name = vehicleMake.Name
            }));

            return allOptions;
        }

        private List<CheckedModel> CreateCitiesOptions(List<CityAreas> allCities)
        {
            return TransformCitiesToOptions(allCities, _selectedCitiesSource.Items);
        }

        #endregion
        
        #region Reactive Execution Methods

        /// <summary>
        /// Mirrors the selection onto the existing option objects instead of rebuilding the list.
        /// An empty AllCities counts as fully selected, because All on an empty sequence is true.
        /// </summary>
        private void OnSelectedVehicleMakesChanged(IChangeSet<CityAreas> _)
        {
            var selectedCities = _selectedCitiesSource.Items.ToArray();
            // When every city is selected, the "All" state wins: "Any" is checked and each city
            // option is unchecked, matching the layout the builder produces.
            if (AllCities.All(c => selectedCities.Any(sc => sc.CityCode == c.CityCode)))
            {
                foreach (var option in CitiesOptions)
                {
                    switch (option.Id)
                    {
                        case AllSelectedId when !option.IsSelected:
                            option.IsSelected = true;
                            continue;
                        case AllSelectedId:
                            continue;
                        default:
                        {
                            if (option.IsSelected)
                                option.IsSelected = false;

                            break;
                        }
                    }
                }

                return;
            }

            // In the partial case, "Any" is unchecked because its IdString "-1" is not among the
            // selected codes.
            var selectedIds = selectedCities.Select(sc => sc.CityCode).ToArray();
            foreach (var checkedModel in CitiesOptions)
            {
                if (selectedIds.Contains(checkedModel.IdString))
                {
                    if (!checkedModel.IsSelected)
                        checkedModel.IsSelected = true;
                }
                else if (checkedModel.IsSelected)
                    checkedModel.IsSelected = false;
            }
        }

        #endregion

        #region Command Executions

        /// <summary>
        /// Tapping "Any" selects every city. Tapping the only selected city also selects every
        /// city, so the selection never becomes empty. Example: with {A} selected, tapping A adds B
        /// and C.
        /// </summary>
        private Unit ExecuteChangeSelectedCityCommand(CheckedModel tappedCityOption)
        {
            var selectedCities = _selectedCitiesSource.Items.ToArray();

            if (tappedCityOption.Id == AllSelectedId ||
                (selectedCities.Length == 1 && selectedCities[0].CityCode == tappedCityOption.IdString))
            {
                // Adds only the cities not already present, so no code appears twice.
                var allOtherNonSelectedCities = AllCities.Where(vt =>
                        selectedCities.All(sc => sc.CityCode != vt.CityCode))
                    .ToArray();

                _selectedCitiesSource.AddRange(allOtherNonSelectedCities);
            }
            else
            {
                // When every city is selected, the city options all appear unchecked. Tapping one
                // then narrows the selection to that city alone: with {A, B, C} selected, tapping
                // B removes A and C.
                var isAllVehicleMakesSelected = AllCities.All(vt =>
                    selectedCities.Any(sc => sc.CityCode == vt.CityCode));
                if (isAllVehicleMakesSelected)
                {
                    var selectedMakes = selectedCities.Where(sc => sc.CityCode != tappedCityOption.IdString);
                    foreach (var selectedMake in selectedMakes)
                        _selectedCitiesSource.Remove(selectedMake);
                }
                else if (tappedCityOption.IsSelected)
                {
                    // First throws if the tapped code is not in the selection. Here the tapped
                    // option is expected to be checked only when its city is selected.
                    _selectedCitiesSource.Remove(
                        selectedCities.First(sc => sc.CityCode == tappedCityOption.IdString));
                }
                else
                {
                    _selectedCitiesSource.Add(
                        AllCities.First(sc => sc.CityCode == tappedCityOption.IdString));
                }
            }

            return Unit.Default;
        }

        /// <summary>
        /// Hands a copy of the selection to the callback.
        /// </summary>
        private async Task ExecuteApplyCommand()
        {
            var dismissAction = DismissAction;
            // The callback is cleared before it is awaited, so a repeated Apply finds null and
            // only awaits a completed task.
            DismissAction = null;

            await (dismissAction?.Invoke(_selectedCitiesSource.Items.ToList()) ?? Task.CompletedTask);
        }


        #endregion

        #region Public Events

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A null list under "AllCities" becomes an empty list, which shows only a checked
            // "Any".
            if (parameters.TryGetValue<List<CityAreas>>("AllCities", out var allCities))
            {
                AllCities = allCities ?? new List<CityAreas>();
            }

            // Preselected cities are added after AllCities is set. The resulting change set
            // therefore passes the AllCities filter and updates the option flags.
            if (parameters.TryGetValue<List<CityAreas>>("SelectedCities", out var selectedCities))
                _selectedCitiesSource.AddRange(selectedCities ?? Enumerable.Empty<CityAreas>());

            // The callback is looked up under the key supplied by the popup service, not a fixed
            // string.
            if (parameters.TryGetValue<Func<List<CityAreas>, Task>>(_popUpService.DismissActionKey,
                out var resultAction))
            {
                DismissAction = resultAction;
            }
        }

        #endregion
    }
}
