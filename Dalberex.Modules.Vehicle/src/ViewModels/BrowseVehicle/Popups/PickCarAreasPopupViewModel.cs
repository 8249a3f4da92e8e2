/*
 * View model for a popup that lets the user pick areas within previously chosen cities and hand
 * the picked list back through a dismiss callback. Initialize reads the cities, builds the full
 * area list from them, seeds the selection and stores the callback. The option rows are rebuilt
 * whenever the cities or area list change. Each change to the selection list then re-syncs the
 * rows' check state on the main thread. Taps on rows go through ChangeSelectedAreaCommand, which
 * edits only the selection list, and ApplyCommand passes the current selection to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Implementations;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using DynamicData;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickCarAreasPopupViewModel : ReactivePageViewModel, IResultPageViewModel<List<Area>>
    {
        /// <summary>
        /// Row markers stored in CheckedModel.Id: the "any" row, a city header row, and an area
        /// row; area rows carry the area code in IdString.
        /// </summary>
        private const int AllSelectedId = -1;
        private const int HeaderId = -2;
        private const int NormalOptionId = 1;

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;
        /// <summary>
        /// The picked areas; the row check marks are derived from this list rather than stored
        /// separately.
        /// </summary>
        private readonly SourceList<Area> _selectedAreasSource;

        [Reactive] public List<CityAreas>? SelectedCities { get; set; }
        [Reactive] public List<Area>? AllAreas { get; set; }

        [ObservableAsProperty]
        public List<CheckedModel> AreasOptions { get; } = null!;

        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedAreaCommand { get; }
        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        public PickCarAreasPopupViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService) : base(navigationService, cultureManager)
        {
            _selectedAreasSource = new SourceList<Area>();

            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            // Rows are rebuilt from both properties, taking the current selection only as a
            // snapshot, so check marks on area rows come from OnSelectedCitiesChanged.
            this.WhenAnyValue(vm => vm.SelectedCities, vm => vm.AllAreas)
                .Select<(List<CityAreas>? selectedCities, List<Area>? allAreas), List<CheckedModel>>(((List<CityAreas>? selectedCities, List<Area>? allAreas) changed) =>
                    TransformAreasToOptions(changed.selectedCities, changed.allAreas, _selectedAreasSource.Items))
                .ToPropertyEx(this, vm => vm.AreasOptions)
                .DisposeWith(Disposal);
            // Observed on the main thread because the handler flips IsSelected on rows that the
            // page shows.
            _selectedAreasSource.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnSelectedCitiesChanged)
                .DisposeWith(Disposal);
            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Both commands can run only while no command is running, and
            // RegisterNonParallelCommands below ties them together.
            ChangeSelectedAreaCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedAreaCommand,
                NoCommandsIsExecuting);
            ChangeSelectedAreaCommand.ThrownExceptions.Subscribe(Exceptions);

            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(ChangeSelectedAreaCommand.IsExecuting, ApplyCommand.IsExecuting);
        }

        /// <summary>
        /// With no cities or no areas, returns a single checked "any" row. Otherwise it returns the
        /// "any" row, checked only if every area code is in the selection, then, per city, a header
        /// row followed by that city's area rows, all unchecked.
        /// </summary>
        private static List<CheckedModel> TransformAreasToOptions(
            List<CityAreas>? selectedCities,
            List<Area>? allAreas,
            IEnumerable<Area>? selectedAreas)
        {
            if (selectedCities is null || selectedCities.Count == 0 ||
                allAreas is null || allAreas.Count == 0)
            {
                return new List<CheckedModel>
                {
                    new CheckedModel
                    {
                        Id = AllSelectedId,
                        IsSelected = true,
                        Name = AppResource.AnyHeader
                    }
                };
            }

            bool allAreasSelected = selectedAreas is not null &&
                                    allAreas.All(area => selectedAreas.Any(selectedArea =>
                                        selectedArea.AreaCode == area.AreaCode));

            var isSelected = allAreasSelected;
            var anyOption = new CheckedModel
            {
                Id = AllSelectedId,
                IsSelected = isSelected,
                Name = AppResource.AnyHeader
            };
            var areaOptions = new List<CheckedModel> {anyOption};

            anyOption.IsSelected = isSelected;

            // Each area is paired with the first selected city whose Areas contain its code and
            // grouped by CityCode, so groups follow the order in which cities first appear.
            // Because AllAreas is flattened from SelectedCities in Initialize, First finds a city
            // for each area.
            foreach (var areaCityGrouping in allAreas
                .Select(area => (area,
                    selectedCities.First(city =>
                        city.Areas.Any(innerArea => innerArea.AreaCode == area.AreaCode))))
                .GroupBy(areaCityTuple => areaCityTuple.Item2.CityCode))
            {
                areaOptions.Add(
                    new CheckedModel
                    {
                        Id = HeaderId,
                        IsSelected = false,
                        Name = areaCityGrouping.First().Item2.Name
                    }
                );

                areaOptions.AddRange(
                    areaCityGrouping.Select(area => new CheckedModel
                    {
                        Id = NormalOptionId,
                        IdString = area.area.AreaCode,
                        IsSelected = false,
                        Name = area.area.Name
                    })
                );
            }

            return areaOptions;
        }

        /// <summary>
        /// When every area is selected, only the "any" row is checked. Otherwise each row is
        /// checked exactly when its IdString is one of the selected codes, which unchecks the "any"
        /// row and headers. IsSelected is written only when it differs.
        /// </summary>
        private void OnSelectedCitiesChanged(IChangeSet<Area> _)
        {
            var selectedAreas = _selectedAreasSource.Items.ToArray();

            var allAreasSelected = AllAreas!.All(a => selectedAreas.Any(sa => sa.AreaCode == a.AreaCode));
            if (allAreasSelected)
            {
                foreach (var option in AreasOptions)
                {
                    switch (option.Id)
                    {
                        case HeaderId:
                            if (option.IsSelected)
                            {
                                option.IsSelected = false;
                            }
                            break;
                        case AllSelectedId:
                            if (!option.IsSelected)
                            {
                                option.IsSelected = true;
                            }
                            break;
                        default:
                            if (option.IsSelected)
                            {
                                option.IsSelected = false;
                            }
                            break;
                    }
                }
            }
            else
            {
                var selectedAreaCodes = selectedAreas.Select(sa => sa.AreaCode)
                    .ToArray();
                foreach (var option in AreasOptions)
                {
                    if (selectedAreaCodes.Contains(option.IdString))
                    {
                        if (option.IsSelected)
                        {
                            continue;
                        }

                        option.IsSelected = true;
                        continue;
                    }

                    if (!option.IsSelected)
                    {
                        continue;
                    }

                    option.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Tap rules for areas A, B, C: with all selected, tapping B removes A and C, leaving {B}.
        /// Tapping B again while it is the only one adds A and C back, since the selection may not
        /// become empty. Tapping C then adds it, giving {B,C}. Header taps change nothing.
        /// </summary>
        private Unit ExecuteChangeSelectedAreaCommand(CheckedModel tappedAreaOption)
        {
            var selectedAreas = _selectedAreasSource.Items.ToArray();

            // The && pair binds tighter than ||, so this is the "any" row or the last remaining
            // selected area.
            if (tappedAreaOption.Id == AllSelectedId || selectedAreas.Length == 1 && selectedAreas[0].AreaCode == tappedAreaOption.IdString)
            {
                // Adds only areas whose codes are not yet selected, so no area is added twice.
                var allToBeAdded = (AllAreas?.Where(a => selectedAreas.All(sa => sa.AreaCode != a.AreaCode)) ??
                                    Array.Empty<Area>()).ToArray();
                _selectedAreasSource.AddRange(allToBeAdded);
            }
            else if (tappedAreaOption.Id != HeaderId)
            {
                var allSelected = AllAreas!.All(a => selectedAreas.Any(sa => sa.AreaCode == a.AreaCode));
                if (allSelected)
                {
                    foreach (var removable in selectedAreas.Where(sa => sa.AreaCode != tappedAreaOption.IdString))
                    {
                        _selectedAreasSource.Remove(removable);
                    }
                }
                else if (tappedAreaOption.IsSelected)
                {
                    // The row is checked, so its area is in the selection and First finds it.
                    var areaToRemove = selectedAreas.First(sa => sa.AreaCode == tappedAreaOption.IdString);
                    _selectedAreasSource.Remove(areaToRemove);
                }
                else
                {
                    var areaToAdd = AllAreas!.First(sa => sa.AreaCode == tappedAreaOption.IdString);
                    _selectedAreasSource.Add(areaToAdd);
                }
            }

            return default;
        }

        /// <summary>
        /// The callback is cleared before it is awaited, so a second Apply finds null and completes
        /// without calling it again. The callback gets a new list built from the selection.
        /// </summary>
        private async Task ExecuteApplyCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(_selectedAreasSource.Items.ToList()) ?? Task.CompletedTask);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("SelectedCities", out List<CityAreas>? selectedCities))
            {
                SelectedCities = selectedCities;
            }

            // AllAreas holds every area of every selected city, in city order.
            var allAreas = SelectedCities switch
            {
                null => null,
                _ => SelectedCities.SelectMany(city => city.Areas)
                    .ToList()
            };

            AllAreas = allAreas;

            // Seeded after AllAreas is set, so the "all selected" checks in the handlers compare
            // against the full list.
            if (parameters.TryGetValue("SelectedAreas", out List<Area>? selectedAreas))
            {
                _selectedAreasSource.AddRange(selectedAreas ?? Enumerable.Empty<Area>());
            }

            // The parameter key comes from the popup service, which passes the callback that
            // ExecuteApplyCommand invokes.
            if (parameters.TryGetValue(_popUpService.DismissActionKey,
                out Func<List<Area>, Task>? dismissAction))
            {
                DismissAction = dismissAction;
            }
        }
        public Func<List<Area>, Task>? DismissAction { get; set; }
    }
}
