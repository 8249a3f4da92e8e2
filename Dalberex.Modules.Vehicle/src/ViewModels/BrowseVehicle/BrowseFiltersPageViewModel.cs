/*
 * Backs a vehicle browse filter screen. It loads lookup lists, restores the filters and
 * sort/display choices that were passed in, lets the user change them through popups and toggles,
 * and sends the result back on navigating back. InitializeAsync stores the incoming
 * VehicleSearchFilters and SortAndDisplayModel, LoadFilters fills the make, city and vehicle type
 * lists, and SetFilters copies stored values into the bindable properties. Constructor
 * subscriptions keep check marks, price and year values, summary titles and the model list in step
 * with those properties. ExecuteApplyFilterCommand and ExecuteResetCommand write the state back
 * into the same two objects and call GoBackAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Navigation;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle
{
    /// <summary>
    /// Screen state lives in the bindable properties. _vehicleSearchFilters and
    /// _vehicleSortAndDisplayModel are read while setting up and written on apply or reset, so
    /// changing a property has no effect on them until ExecuteApplyFilterCommand runs.
    /// </summary>
    public sealed class BrowseFiltersPageViewModel : ReactivePageViewModel
    {
        #region -- Class properties --
        //--Start values for Price range
        private const int MinPriceRangeValue = 0;
        /// <summary>
        /// Upper end of the price slider.
        /// </summary>
        private const int MaxPriceRangeValue = 10000;
        //--End values for Price range

        //--Start values for Year range
        private const int MinYearValue = 2005;
        //--End values for Year range
        
        //--Services--
        private readonly IPopUpService _popUpService;
        /// <summary>
        /// Lookup source for makes, cities with their areas, and vehicle types; LoadFilters is the
        /// only caller.
        /// </summary>
        private readonly ILookups _lookups;
        /// <summary>
        /// Fetches vehicle models for a list of make codes. Both the SelectedMakes subscription in
        /// the constructor and SetMakesAndModels call it.
        /// </summary>
        private readonly IVehicleService _vehicleService;
        //--Services--
        
        
        //--Fields--
        private VehicleSortBy? _selectedSortBy;
        /// <summary>
        /// Each CheckedModel.Id holds the numeric value of a VehicleSortBy, which is how the
        /// constructor subscription matches SelectedSortBy to an item.
        /// </summary>
        private ObservableCollection<CheckedModel> _sortByOptions;
        private PricingPer? _selectedPricingDisplay;
        private ObservableCollection<CheckedModel> _pricingDisplayOptions;
        /// <summary>
        /// Null means not yet set. The toggle logic treats null like Default, meaning no
        /// transmission chosen, while Both means both options are ticked.
        /// </summary>
        private TransmissionType? _selectedTransmissionType;
        private ObservableCollection<CheckedModel> _transmissionTypeOptions;
        /// <summary>
        /// Expander flags for the pricing, location and vehicle details sections. The Set* methods
        /// never close a section, because each assignment ORs the current value with a condition.
        /// </summary>
        private bool _isPricingOpen;
        private bool _isLocationDetailsOpen;
        private bool _isVehicleDetailsOpen;
        /// <summary>
        /// Ends of the price range, set in the constructor to MinPriceRangeValue and
        /// MaxPriceRangeValue. They bound the values a typed price may take and serve as the
        /// no-filter reference in ExecuteApplyFilterCommand.
        /// </summary>
        private double? _minPriceSliderValue;
        private double? _maxPriceSliderValue;
        /// <summary>
        /// Chosen price bounds. When filters are applied, a null bound counts as unchanged.
        /// </summary>
        private double? _minPrice;
        private double? _maxPrice;
        /// <summary>
        /// Text-entry mirrors of MinPrice and MaxPrice; the constructor links each pair in both
        /// directions.
        /// </summary>
        private double? _minPriceEntryValue;
        private double? _maxPriceEntryValue;
        /// <summary>
        /// A null or empty selection means no restriction: the titles show the "all" text and
        /// ExecuteApplyFilterCommand sends an empty code list.
        /// </summary>
        private List<CityAreas> _selectedCities;
        /// <summary>
        /// Full lists from LoadFilters. The Set* methods resolve stored codes against them and drop
        /// codes that have no match.
        /// </summary>
        private List<CityAreas> _cities;
        private List<Area> _selectedAreas;
        private bool _isDeliveryAvailable;
        private List<BaseMake> _selectedMakes;
        private List<BaseMake> _makes;
        private List<VehicleModel> _selectedModels;
        /// <summary>
        /// Models for the selected makes. The constructor reloads this list whenever SelectedMakes
        /// changes; it is null when no make is selected or the request fails.
        /// </summary>
        private List<VehicleModel> _models;
        private List<VehicleType> _selectedVehicleTypes;
        private List<VehicleType> _vehiclesTypes;
        /// <summary>
        /// Year range ends: MinYearValue and the year after the current one, set in the
        /// constructor.
        /// </summary>
        private double? _maxYearSliderValue;
        private double? _minYearSliderValue;
        private double? _minYear;
        private double? _maxYear;
        private double? _minYearEntryValue;
        private double? _maxYearEntryValue;
        //--Fields--
        
        //--Cached lists for views
        private SortAndDisplayModel _vehicleSortAndDisplayModel;
        /// <summary>
        /// Filter and sort objects received in InitializeAsync, or created on the first apply.
        /// Apply and reset write into them and pass them back through GoBackAsync.
        /// </summary>
        private VehicleSearchFilters _vehicleSearchFilters;
        private readonly CheckedModel _featuredHeader;
        private readonly string _dayHeader;
        private readonly string _weekHeader;
        private readonly string _monthHeader;
        private readonly string _automaticHeader;
        private readonly string _manualHeader;
        //--
        #endregion
        
        #region -- Public properties --
        [Reactive]
        public VehicleSortBy? SelectedSortBy
        {
            get => _selectedSortBy;
            set => this.RaiseAndSetIfChanged(ref _selectedSortBy, value);
        }
        
        [Reactive]
        public ObservableCollection<CheckedModel> SortByOptions
        {
            get => _sortByOptions;
            set => this.RaiseAndSetIfChanged(ref _sortByOptions, value);
        }

        /// <summary>
        /// Set by the DynamicData pipeline in the constructor to the first SortByOptions item whose
        /// IsSelected is true, or to null when none is.
        /// </summary>
        [ObservableAsProperty]
        public CheckedModel SelectedSortByModel { get; }
        
        [Reactive]
        public PricingPer? SelectedPricingDisplay
        {
            get => _selectedPricingDisplay;
            set => this.RaiseAndSetIfChanged(ref _selectedPricingDisplay, value);
        }
        
        [Reactive]
        public ObservableCollection<CheckedModel> PricingDisplayOptions
        {
            get => _pricingDisplayOptions;
            set => this.RaiseAndSetIfChanged(ref _pricingDisplayOptions, value);
        }

        [Reactive]
        public TransmissionType? SelectedTransmissionType
        {
            get => _selectedTransmissionType;
            set => this.RaiseAndSetIfChanged(ref _selectedTransmissionType, value);
        }
        
        [Reactive]
        public ObservableCollection<CheckedModel> TransmissionTypeOptions
        {
            get => _transmissionTypeOptions;
            set => this.RaiseAndSetIfChanged(ref _transmissionTypeOptions, value);
        }
        
        [Reactive]
        public bool IsPricingOpen
        {
            get => _isPricingOpen;
            set => this.RaiseAndSetIfChanged(ref _isPricingOpen, value);
        }

        [Reactive]
        public bool IsLocationDetailsOpen
        {
            get => _isLocationDetailsOpen;
            set => this.RaiseAndSetIfChanged(ref _isLocationDetailsOpen, value);
        }

        [Reactive]
        public bool IsVehicleDetailsOpen
        {
            get => _isVehicleDetailsOpen;
            set => this.RaiseAndSetIfChanged(ref _isVehicleDetailsOpen, value);
        }

        [Reactive]
        public double? MinPriceSliderValue
        {
            get => _minPriceSliderValue;
            set => this.RaiseAndSetIfChanged(ref _minPriceSliderValue, value);
        }
        
        [Reactive]
        public double? MaxPriceSliderValue
        {
            get => _maxPriceSliderValue;
            set => this.RaiseAndSetIfChanged(ref _maxPriceSliderValue, value);
        }
        
        [Reactive]
        public double? MinPrice
        {
            get => _minPrice;
            set => this.RaiseAndSetIfChanged(ref _minPrice, value);
        }
        
        [Reactive]
        public double? MaxPrice
        {
            get => _maxPrice;
            set => this.RaiseAndSetIfChanged(ref _maxPrice, value);
        }
        
        [Reactive]
        public double? MinPriceEntryValue
        {
            get => _minPriceEntryValue;
            set => this.RaiseAndSetIfChanged(ref _minPriceEntryValue, value);
        }
        
        [Reactive]
        public double? MaxPriceEntryValue
        {
            get => _maxPriceEntryValue;
            set => this.RaiseAndSetIfChanged(ref _maxPriceEntryValue, value);
        }
        
        /// <summary>
        /// Summary text for the city picker, derived in the constructor from SelectedCities; the
        /// other Title properties work the same way.
        /// </summary>
        [ObservableAsProperty]
        public string CitiesTitle { get; }
        
        [Reactive]
        public List<CityAreas> SelectedCities
        {
            get => _selectedCities;
            set => this.RaiseAndSetIfChanged(ref _selectedCities, value);
        }

        [Reactive]
        public List<CityAreas> Cities
        {
            get => _cities;
            set => this.RaiseAndSetIfChanged(ref _cities, value);
        }
        
        [ObservableAsProperty]
        public string AreasTitle { get; }
        
        [Reactive]
        public List<Area> SelectedAreas
        {
            get => _selectedAreas;
            set => this.RaiseAndSetIfChanged(ref _selectedAreas, value);
        }
        
        [Reactive]
        public bool IsDeliveryAvailable
        {
            get => _isDeliveryAvailable;
            set => this.RaiseAndSetIfChanged(ref _isDeliveryAvailable, value);
        }

        [ObservableAsProperty]
        public string MakeTitle { get; }
        
        [Reactive]
        public List<BaseMake> SelectedMakes
        {
            get => _selectedMakes;
            set => this.RaiseAndSetIfChanged(ref _selectedMakes, value);
        }
        
        [Reactive]
        public List<BaseMake> Makes
        {
            get => _makes;
            set => this.RaiseAndSetIfChanged(ref _makes, value);
        }
        
        [ObservableAsProperty]
        public string ModelTitle { get; }

        [Reactive]
        public List<VehicleModel> SelectedModels
        {
            get => _selectedModels;
            set => this.RaiseAndSetIfChanged(ref _selectedModels, value);
        }
        
        [Reactive]
        public List<VehicleModel> Models
        {
            get => _models;
            set => this.RaiseAndSetIfChanged(ref _models, value);
        }

        [ObservableAsProperty]
        public string TypeTitle { get; }

        [Reactive]
        public List<VehicleType> SelectedVehicleTypes
        {
            get => _selectedVehicleTypes;
            set => this.RaiseAndSetIfChanged(ref _selectedVehicleTypes, value);
        }
        
        [Reactive]
        public List<VehicleType> VehiclesTypes
        {
            get => _vehiclesTypes;
            set => this.RaiseAndSetIfChanged(ref _vehiclesTypes, value);
        }
        
        [Reactive]
        public double? MaxYearSliderValue
        {
            get => _maxYearSliderValue;
            set => this.RaiseAndSetIfChanged(ref _maxYearSliderValue, value);
        }
        
        [Reactive]
        public double? MinYearSliderValue
        {
            get => _minYearSliderValue;
            set => this.RaiseAndSetIfChanged(ref _minYearSliderValue, value);
        }
        
        [Reactive]
        public double? MinYear
        {
            get => _minYear;
            set => this.RaiseAndSetIfChanged(ref _minYear, value);
        }
        
        [Reactive]
        public double? MaxYear
        {
            get => _maxYear;
            set => this.RaiseAndSetIfChanged(ref _maxYear, value);
        }
        
        [Reactive]
        public double? MinYearEntryValue
        {
            get => _minYearEntryValue;
            set => this.RaiseAndSetIfChanged(ref _minYearEntryValue, value);
        }
        
        [Reactive]
        public double? MaxYearEntryValue
        {
            get => _maxYearEntryValue;
            set => this.RaiseAndSetIfChanged(ref _maxYearEntryValue, value);
        }
        #endregion

        #region -- Commands --

        #region -- Selection of sortby --
        public ReactiveCommand<Unit, Unit> ChangeSelectedSortByCommand { get; }
        #endregion
        
        #region -- Pricing per selection --
        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedPricingDisplayCommand { get; }
        #endregion
        
        #region -- Pricing per TransmissionType --
        public ReactiveCommand<CheckedModel, Unit> ChangeTransmissionSelectionCommand { get; }
        #endregion
        
        #region -- Delivery Selection --
        
        /// <summary>
        /// Each read of this property creates a new DelegateCommand. Flipping IsDeliveryAvailable
        /// changes only screen state; ExecuteApplyFilterCommand turns it into DeliverToLocation.
        /// </summary>
        public DelegateCommand ChangeDeliverySelectionCommand => new(() =>
        {
            IsDeliveryAvailable = !IsDeliveryAvailable;
        });
        #endregion
        
        #region -- Make Open Popup --
        public ReactiveCommand<Unit, Unit> OpenMakesCommand { get; }
        #endregion
        
        #region -- Models Open Popup --
        public ReactiveCommand<Unit, Unit> OpenModelsCommand { get; }
        #endregion
        
        #region -- City Open Popup --
        public ReactiveCommand<Unit, Unit> OpenCitiesCommand { get; }
        #endregion
        
        #region -- Area Open Popup --
        public ReactiveCommand<Unit, Unit> OpenAreasCommand { get; }
        #endregion
        
        #region -- Type Open Popup --
        public ReactiveCommand<Unit, Unit> OpenTypesCommand { get; }
        #endregion
        
        #region -- Apply Filters --
        public ReactiveCommand<Unit, Unit> ApplyFilterCommand { get; }
        #endregion
        
        #region -- Reset Filters --
        public ReactiveCommand<Unit, Unit> ResetCommand { get; }
        #endregion
        
        #endregion
        
        #region -- Overrides --
        /// <summary>
        /// Wires every subscription before any data arrives. InitializeAsync later fills the lists
        /// and values, which then flow through these pipelines. Each WhenAnyValue subscription
        /// fires once at once with the current value, and the price and year setup below depends on
        /// that.
        /// </summary>
        public BrowseFiltersPageViewModel(INavigationService navigationService, 
            ICultureManager cultureManager, 
            IExceptionHandler exceptionHandler, 
            IPopUpService popUpService,
            ILookups lookups,
            IVehicleService vehicleService) 
            : base(navigationService, cultureManager)
        {
            _vehicleService = vehicleService;
            _popUpService = popUpService;
            _lookups = lookups;
            
            
            // AutoRefresh re-emits the collection whenever any item's IsSelected changes.
            // SelectedSortByModel therefore follows check-mark changes on items, and not only adds
            // and removes.
            SortByOptions = new ObservableCollection<CheckedModel>();
            SortByOptions.ToObservableChangeSet()
                .AutoRefresh(model => model.IsSelected)
                .ToCollection()
                .Select(changed => changed.FirstOrDefault(checkedModel => checkedModel.IsSelected))
                .ToPropertyEx(this, vm => vm.SelectedSortByModel);

            // Runs when SelectedSortBy or the SortByOptions instance changes and both are
            // non-null. It marks the item whose Id equals the enum's numeric value and unmarks the
            // rest. IsSelected is written only when it differs, so unchanged items send no change
            // into the AutoRefresh pipeline above. Items added to the existing collection do not
            // trigger this subscription by themselves.
            this.WhenAnyValue(vm => vm.SelectedSortBy, vm => vm.SortByOptions)
                .Subscribe(changed =>
                {
                    if (changed is not { Item1: not null, Item2: not null })
                    {
                        return;
                    }
                    
                    foreach (var checkedModel in changed.Item2)
                    {
                        if (checkedModel.Id == (int)changed.Item1)
                        {
                            if (!checkedModel.IsSelected)
                            {
                                checkedModel.IsSelected = true;
                            }
                        }
                        else if(checkedModel.IsSelected)
                        {
                            checkedModel.IsSelected = false;
                        }
                    }
                })
                .DisposeWith(Disposal);
            
            
            
            PricingDisplayOptions = new ObservableCollection<CheckedModel>();
            
            // Same check-mark sync as for sorting, keyed on the numeric value of PricingPer.
            this.WhenAnyValue(vm => vm.SelectedPricingDisplay, vm => vm.PricingDisplayOptions)
                .Subscribe(changed =>
                {
                    if (changed is not { Item1: not null, Item2: not null })
                    {
                        return;
                    }
                    
                    foreach (var checkedModel in changed.Item2)
                    {
                        if (checkedModel.Id == (int)changed.Item1)
                        {
                            if (!checkedModel.IsSelected)
                            {
                                checkedModel.IsSelected = true;
                            }
                        }
                        else if(checkedModel.IsSelected)
                        {
                            checkedModel.IsSelected = false;
                        }
                    }
                })
                .DisposeWith(Disposal);
            
            
            
            TransmissionTypeOptions = new ObservableCollection<CheckedModel>();
            
            // Marks the option whose Id matches the selected transmission, or every option when
            // the selection is Both; all other options are unmarked.
            this.WhenAnyValue(vm => vm.SelectedTransmissionType, vm => vm.TransmissionTypeOptions)
                .Subscribe(changed =>
                {
                    if (changed is not { Item1: not null, Item2: not null })
                    {
                        return;
                    }
                    
                    foreach (var checkedModel in TransmissionTypeOptions)
                    {
                        var selectedTransmissionType = changed.Item1;
                        
                        if (checkedModel.Id == (int)selectedTransmissionType || selectedTransmissionType == TransmissionType.Both)
                        {
                            if (checkedModel.IsSelected)
                            {
                                continue;
                            }
                            
                            checkedModel.IsSelected = true;
                        }
                        else if(checkedModel.IsSelected)
                        {
                            checkedModel.IsSelected = false;
                        }
                    }
                })
                .DisposeWith(Disposal);
            
            
            
            // The price range ends are set first because the entry subscriptions below check typed
            // values against them.
            MinPriceSliderValue = MinPriceRangeValue;
            MaxPriceSliderValue = MaxPriceRangeValue;

            // Slider side of the link: whenever MinPrice changes, the entry follows. Both are
            // still null here, so the first emission and the assignment just after change nothing.
            this.WhenAnyValue(vm => vm.MinPrice)
                .Subscribe(minPrice =>
                {
                    if (MinPriceEntryValue != minPrice)
                    {
                        MinPriceEntryValue = minPrice;
                    }
                })
                .DisposeWith(Disposal);
            
            MinPrice = MinPriceEntryValue;
            
            this.WhenAnyValue(vm => vm.MaxPrice)
                .Subscribe(maxPrice =>
                {
                    if (MaxPriceEntryValue != maxPrice)
                    {
                        MaxPriceEntryValue = maxPrice;
                    }
                })
                .DisposeWith(Disposal);

            MaxPrice = MaxPriceEntryValue;
            
            // Entry side: a typed value is copied into MinPrice only when it lies within the
            // slider ends. A value out of range stays in the entry and leaves MinPrice alone. A
            // null entry passes the check, because lifted comparisons with null are false, so
            // clearing the entry clears MinPrice. The check does not compare against MaxPrice.
            this.WhenAnyValue(vm => vm.MinPriceEntryValue)
                .Subscribe(minPriceEntryValue =>
                {
                    if (!((minPriceEntryValue > MaxPriceSliderValue) || (minPriceEntryValue < MinPriceSliderValue)))
                    {
                        if (MinPrice != minPriceEntryValue)
                        {
                            MinPrice = minPriceEntryValue;
                        }
                    }
                })
                .DisposeWith(Disposal);
            
            // Seeds the chain. The entry gets 0, the subscription above copies it into MinPrice,
            // and MinPrice's subscription finds the entry already equal and stops, so the pair
            // cannot loop.
            MinPriceEntryValue = MinPriceSliderValue;
            
            this.WhenAnyValue(vm => vm.MaxPriceEntryValue)
                .Subscribe(maxPriceEntryValue =>
                {
                    if (!((maxPriceEntryValue > MaxPriceSliderValue) || (maxPriceEntryValue < MinPriceSliderValue)))
                    {
                        if (MaxPrice != maxPriceEntryValue)
                        {
                            MaxPrice = maxPriceEntryValue;
                        }
                    }
                })
                .DisposeWith(Disposal);

            // Same seeding for the upper bound: MaxPriceEntryValue and MaxPrice both end at 10000.
            MaxPriceEntryValue = MaxPriceSliderValue;
            
            MinYearSliderValue = MinYearValue;
            // The upper year bound is one past the current year, read from the local clock when
            // the view model is built.
            MaxYearSliderValue = DateTime.Now.Year + 1;
            
            // Years use the same in-range rule as prices. Here, though, the entry subscriptions
            // are registered before the MinYear and MaxYear ones, so the seeding assignments set
            // MinYear to 2005 and MaxYear to the slider maximum through the entry path.
            this.WhenAnyValue(vm => vm.MinYearEntryValue)
                .Subscribe(minYearEntryValue =>
                {
                    if (!((minYearEntryValue > MaxYearSliderValue) || (minYearEntryValue < MinYearSliderValue)))
                    {
                        if (MinYear != minYearEntryValue)
                        {
                            MinYear = minYearEntryValue;
                        }
                    }
                })
                .DisposeWith(Disposal);
            
            MinYearEntryValue = MinYearSliderValue;
            
            this.WhenAnyValue(vm => vm.MaxYearEntryValue)
                .Subscribe(maxYearEntryValue =>
                {
                    if (!((maxYearEntryValue > MaxYearSliderValue) || (maxYearEntryValue < MinYearSliderValue)))
                    {
                        if (MaxYear != maxYearEntryValue)
                        {
                            MaxYear = maxYearEntryValue;
                        }
                    }
                })
                .DisposeWith(Disposal);

            MaxYearEntryValue = MaxYearSliderValue;
            
            // Registered after seeding, so its first emission finds the entry already equal. From
            // here on, changes of MinYear flow back to the entry.
            this.WhenAnyValue(vm => vm.MinYear)
                .Subscribe(minYear =>
                {
                    if (MinYearEntryValue != minYear)
                    {
                        MinYearEntryValue = minYear;
                    }
                })
                .DisposeWith(Disposal);
            
            // No change at this point, because MinYear already holds MinYearSliderValue.
            MinYear = MinYearSliderValue;
            
            this.WhenAnyValue(vm => vm.MaxYear)
                .Subscribe(maxYear =>
                {
                    if (MaxYearEntryValue != maxYear)
                    {
                        MaxYearEntryValue = maxYear;
                    }
                })
                .DisposeWith(Disposal);

            MaxYear = MaxYearSliderValue;
            
            // A null or empty selection shows the localized all-cities text; otherwise the names
            // are joined, so cities named A and B give "A, B".
            this.WhenAnyValue(vm => vm.SelectedCities)
                .Select(changed =>
                    (changed is null || changed.Count == 0) ? AppResource.allCitiesText : string.Join(", ", changed.Select(m => m.Name)))
                .ToPropertyEx(this, vm => vm.CitiesTitle)
                .DisposeWith(Disposal);
            
            this.WhenAnyValue(vm => vm.SelectedAreas)
                .Select(changed => 
                    (changed is null || changed.Count == 0) ? AppResource.allAreasText : string.Join(", ", changed.Select(a => a.Name)))
                .ToPropertyEx(this, vm => vm.AreasTitle)
                .DisposeWith(Disposal);
            
            this.WhenAnyValue(vm => vm.SelectedMakes)
                .Select(changed => 
                    (changed is null || changed.Count == 0) ? AppResource.allMakes : string.Join(", ", changed.Select(m => m.Name)))
                .ToPropertyEx(this, vm => vm.MakeTitle)
                .DisposeWith(Disposal);
            
            // Reloads Models each time SelectedMakes changes. No makes gives null without a
            // request; otherwise the make codes go to GetVehicleModels and its Data becomes
            // Models. A failure goes to the exception handler and also yields null, so the stream
            // keeps running. Earlier requests are not cancelled when the selection changes again,
            // and each one assigns Models when it completes.
            this.WhenAnyValue(vm => vm.SelectedMakes)
                .SelectMany(async selectedMakes =>
                {
                    if (selectedMakes is null || selectedMakes.Count == 0)
                    {
                        return null;
                    }

                    try
                    {
                        var response = await _vehicleService.GetVehicleModels(selectedMakes.Select(m => m.MakeCode).ToList());

                        return response.Data;
                    }
                    catch (Exception ex)
                    {
                        exceptionHandler.Handle(ex);
                        return null;
                    }
                })
                .Subscribe(selectedModels => this.Models = selectedModels)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedModels)
                .Select(selectedModels => (selectedModels is null || selectedModels.Count == 0) ? AppResource.allModels : string.Join(", ", selectedModels.Select(m => m.ModelName)))
                .ToPropertyEx(this, vm => vm.ModelTitle)
                .DisposeWith(Disposal);
            
            this.WhenAnyValue(vm => vm.SelectedVehicleTypes)
                .Select(changed => 
                    (changed is null || changed.Count == 0) ? AppResource.AllTypesHeader : string.Join(", ", changed.Select(vt => vt.ShapeName)))
                .ToPropertyEx(this, vm => vm.TypeTitle)
                .DisposeWith(Disposal);
            
            // Errors sent into the base class's Exceptions stream, which every command below also
            // receives, are passed to the exception handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);
            #region -- Commands Handling --
            
            // Every command is built with the same NoCommandsIsExecuting observable and the same
            // Exceptions sink.
            ChangeSelectedSortByCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteChangeSelectedSortByCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            ChangeSelectedPricingDisplayCommand = ReactiveHelpers.CreateCommandFromTask<CheckedModel>(
                ExecuteChangeSelectedPricingPerCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            ChangeTransmissionSelectionCommand = ReactiveHelpers.CreateCommandFromTask<CheckedModel>(
                ExecuteChangeTransmissionSelectionCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            OpenMakesCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenMakesCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            OpenModelsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenModelsCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            OpenCitiesCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenCitiesCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            OpenAreasCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenAreasCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            OpenTypesCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenTypesCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            ApplyFilterCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteApplyFilterCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            
            ResetCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteResetCommand,
                NoCommandsIsExecuting,
                Exceptions
            );
            #endregion
            
            #region -- Is Busy handling --

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The IsExecuting streams of all ten ReactiveCommands are registered here.
            // ChangeDeliverySelectionCommand is a DelegateCommand and is not part of this list.
            RegisterNonParallelCommands(
                ChangeSelectedSortByCommand.IsExecuting,
                ChangeSelectedPricingDisplayCommand.IsExecuting,
                ChangeTransmissionSelectionCommand.IsExecuting,
                OpenMakesCommand.IsExecuting,
                OpenModelsCommand.IsExecuting,
                OpenCitiesCommand.IsExecuting,
                OpenAreasCommand.IsExecuting,
                OpenTypesCommand.IsExecuting,
                ApplyFilterCommand.IsExecuting,
                ResetCommand.IsExecuting
            );
            #endregion
        }

        /// <summary>
        /// Opens the sort picker with the current sort, or Nearest when none is set. A null result
        /// means the popup closed without a choice, and the sort stays as it was. Otherwise the new
        /// value moves the check marks through the constructor subscription.
        /// </summary>
        private async Task ExecuteChangeSelectedSortByCommand()
        {
            var selectedSortBy =
                await _popUpService.ShowResultPopUpAsync<VehicleSortBy?>("Vehicle_PickVehicleSortPopup",
                    new NavigationParameters
                    {
                        { "SortBy",SelectedSortBy ?? VehicleSortBy.Nearest }
                    });

            if (selectedSortBy is null)
            {
                return;
            }

            SelectedSortBy = selectedSortBy.Value;
        }
        
        /// <summary>
        /// The tapped option's Id is cast back to PricingPer; the check marks update through the
        /// subscription on SelectedPricingDisplay.
        /// </summary>
        private Task ExecuteChangeSelectedPricingPerCommand(CheckedModel selectedModel)
        {
            SelectedPricingDisplay = (PricingPer)selectedModel.Id;
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Toggle rules for the two options. From none, the tapped option becomes the selection.
        /// From Both, tapping Automatic leaves Manual and tapping Manual leaves Automatic. From a
        /// single selection, tapping it again gives Default and tapping the other gives Both.
        /// Example: Manual selected, tap Automatic gives Both; tap Automatic again gives Manual.
        /// </summary>
        private Task ExecuteChangeTransmissionSelectionCommand(CheckedModel selectedModel)
        {
            var newValue = (TransmissionType)selectedModel.Id;
            
            SelectedTransmissionType = SelectedTransmissionType switch
            {
                null or TransmissionType.Default => (TransmissionType)selectedModel.Id,
                
                TransmissionType.Both => newValue switch
                {
                    TransmissionType.Automatic => TransmissionType.Manual,
                    TransmissionType.Manual => TransmissionType.Automatic,
                    _ => SelectedTransmissionType
                },
                
                _ => selectedModel.Id == (int?)SelectedTransmissionType ? TransmissionType.Default : TransmissionType.Both
            };
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Opens the make picker. When nothing is selected, the full list is passed as the
        /// selection, so the popup starts with every make ticked. A null result is a cancel.
        /// Choosing none, or as many makes as Makes holds, stores null, which means no make filter,
        /// and clears models too. Otherwise the chosen makes are stored and SelectedModels is
        /// pruned by MakeCode: keeping makes A and B drops selected models of make C. Setting
        /// SelectedMakes also triggers the Models reload.
        /// </summary>
        private async Task ExecuteOpenMakesCommand()
        {
            var selectedMakes = await _popUpService.ShowResultPopUpAsync<List<BaseMake>?>("PickCarMakesPopup",
                new NavigationParameters
                {
                    { "AllVehicleMakes", Makes },
                    {"SelectedVehicleMakes", (SelectedMakes?.Count ?? 0) == 0 ? Makes : SelectedMakes }
                });

            if (selectedMakes is null)
            {
                return;
            }

            if (selectedMakes.Count == 0 || selectedMakes.Count == (Makes?.Count ?? 0))
            {
                SelectedMakes = null;
                SelectedModels = null;
            }
            else
            {
                SelectedMakes = selectedMakes;
                SelectedModels = SelectedModels?.Where(model => selectedMakes.Any(make => make.MakeCode == model.MakeCode)).ToList();
            }

        }
        
        /// <summary>
        /// Does nothing unless at least one make is selected, since Models is only loaded for
        /// selected makes. The same empty-or-all rule applies: choosing none, or as many models as
        /// Models holds, stores null.
        /// </summary>
        private async Task ExecuteOpenModelsCommand()
        {
            if (SelectedMakes is { Count: > 0 })
            {
                var selectedModels = await _popUpService.ShowResultPopUpAsync<List<VehicleModel>?>("PickCarModelsPopup",
                    new NavigationParameters
                    {
                        { "SelectedVehicleMakes", SelectedMakes },
                        { "AllVehicleModels", Models },
                        {"SelectedVehicleModels", (SelectedModels?.Count ?? 0) == 0 ? Models : SelectedModels }
                    });
                
                if (selectedModels is null)
                {
                    return;
                }

                if (selectedModels.Count == 0 || selectedModels.Count == (Models?.Count ?? 0))
                {
                    SelectedModels = null;
                }
                else
                {
                    SelectedModels = selectedModels;
                }
                    
            }
        }
        
        /// <summary>
        /// Cities follow the make pattern. Empty or all sets both cities and areas to null.
        /// Otherwise a selected area is kept only if its AreaCode occurs among the areas of the
        /// chosen cities.
        /// </summary>
        private async Task ExecuteOpenCitiesCommand()
        {
            var selectedCities = await _popUpService.ShowResultPopUpAsync<List<CityAreas>?>("PickCitiesPopUp",
                new NavigationParameters
                {
                    { "AllCities", Cities },
                    {"SelectedCities", (SelectedCities?.Count ?? 0) == 0 ? Cities : SelectedCities }
                });

            if (selectedCities is null)
            {
                return;
            }

            if (selectedCities.Count == 0 || selectedCities.Count == (Cities?.Count ?? 0))
            {
                SelectedCities = null;
                SelectedAreas = null;
            }
            else
            {
                SelectedCities = selectedCities;
                SelectedAreas = SelectedAreas?.Where(a => selectedCities.SelectMany(city => city.Areas)
                    .Any(area => area.AreaCode.Equals(a.AreaCode))).ToList();
            }
        }
        
        /// <summary>
        /// Areas can be picked only after cities. The popup's default selection is every area of
        /// the selected cities, and choosing that many areas stores null.
        /// </summary>
        private async Task ExecuteOpenAreasCommand()
        {
            if (SelectedCities is { Count: > 0 })
            {
                var selectedAreas = await _popUpService.ShowResultPopUpAsync<List<Area>?>("PickAreasPopup",
                    new NavigationParameters
                    {
                        { "SelectedCities", SelectedCities },
                        { "SelectedAreas", (SelectedAreas?.Count ?? 0) == 0 ? SelectedCities.SelectMany(city => city.Areas).ToList() : SelectedAreas }
                    });
                
                if (selectedAreas is null)
                {
                    return;
                }

                if (selectedAreas.Count == 0 || selectedAreas.Count == SelectedCities.SelectMany(city => city.Areas).Count())
                {
                    SelectedAreas = null;
                }
                else
                {
                    SelectedAreas = selectedAreas;
                }
                    
            }
        }
        
        /// <summary>
        /// Same rules as the make picker, without any dependent selection to prune.
        /// </summary>
        private async Task ExecuteOpenTypesCommand()
        {
            var selectedTypes = await _popUpService.ShowResultPopUpAsync<List<VehicleType>?>("PickCarTypePopup",
                new NavigationParameters
                {
                    { "AllVehicleTypes", VehiclesTypes },
                    {"SelectedVehicleTypes", (SelectedVehicleTypes?.Count ?? 0) == 0 ? VehiclesTypes : SelectedVehicleTypes }
                });
            
            if (selectedTypes is null)
            {
                return;
            }

            if (selectedTypes.Count == 0 || selectedTypes.Count == (VehiclesTypes?.Count ?? 0))
            {
                SelectedVehicleTypes = null;
            }
            else
            {
                SelectedVehicleTypes = selectedTypes;
            }
           
        }
        
        /// <summary>
        /// Builds the filter and sort objects from the current properties, creating them when none
        /// were passed in, and returns them to the previous page. Unset choices fall back to
        /// Nearest, PerDay and Both.
        /// </summary>
        private async Task ExecuteApplyFilterCommand()
        {
            _vehicleSortAndDisplayModel ??= new SortAndDisplayModel();

            _vehicleSortAndDisplayModel.SelectedSortBy = SelectedSortBy ?? VehicleSortBy.Nearest;
            _vehicleSortAndDisplayModel.SelectedPricingPer = SelectedPricingDisplay ?? PricingPer.PerDay;
            
            _vehicleSearchFilters ??= new VehicleSearchFilters();
            _vehicleSearchFilters.TransmissionType = SelectedTransmissionType ?? TransmissionType.Both;

            // A price bound is sent only when it differs from its slider end, and PriceRange stays
            // null when neither does. Example: MinPrice 0 and MaxPrice 499.6 give a PriceRange
            // with To 500 and From not set here. A null bound counts as unchanged.
            if ((MinPrice is not null && !MinPrice.Value.Equals(MinPriceSliderValue ?? 0))
                || (MaxPrice is not null && !MaxPrice.Value.Equals(MaxPriceSliderValue ?? MaxPriceRangeValue)))
            {
                _vehicleSearchFilters.PriceRange = new Price();
                
                if (MinPrice is not null && !MinPrice.Value.Equals(MinPriceSliderValue ?? 0))
                {
                    _vehicleSearchFilters.PriceRange.From = (int)Math.Round(MinPrice.Value);
                }

                if (MaxPrice is not null && !MaxPrice.Value.Equals(MaxPriceSliderValue ?? MaxPriceRangeValue))
                {
                    _vehicleSearchFilters.PriceRange.To = (int)Math.Round(MaxPrice.Value);
                }
            }
            else
            {
                _vehicleSearchFilters.PriceRange = null;
            }

            // Each list filter sends its codes, or an empty list when the selection is null or
            // empty; the pickers store null when everything is chosen.
            if (SelectedCities is { Count: > 0 })
            {
                _vehicleSearchFilters.CityCodes = SelectedCities.Select(x => x.CityCode).ToList();
            }
            else
            {
                _vehicleSearchFilters.CityCodes = new List<string>();
            }
            
            if (SelectedAreas is { Count: > 0 })
            {
                _vehicleSearchFilters.AreaCodes = SelectedAreas.Select(x => x.AreaCode).ToList();
            }
            else
            {
                _vehicleSearchFilters.AreaCodes = new List<string>();
            }

            // DeliverToLocation is set only when the box is ticked; otherwise it is null, never
            // false.
            if (IsDeliveryAvailable)
            {
                _vehicleSearchFilters.DeliverToLocation = IsDeliveryAvailable;
            }
            else
            {
                _vehicleSearchFilters.DeliverToLocation = null;
            }

            if (SelectedMakes is { Count: > 0 })
            {
                _vehicleSearchFilters.MakeCodes = SelectedMakes.Select(x => x.MakeCode).ToList();
            }
            else
            {
                // ModelCodes is cleared here as well, but the SelectedModels check below assigns
                // it again in either case.
                _vehicleSearchFilters.MakeCodes = new List<string>();
                _vehicleSearchFilters.ModelCodes = new List<string>();
            }

            if (SelectedModels is { Count: > 0 })
            {
                _vehicleSearchFilters.ModelCodes = SelectedModels.Select(x => x.ModelCode).ToList();
            }
            else
            {
                _vehicleSearchFilters.ModelCodes = new List<string>();
            }
            
            if (SelectedVehicleTypes is { Count: > 0 })
            {
                _vehicleSearchFilters.CarTypes = SelectedVehicleTypes.Select(x => x.ShapeId).ToList();
            }
            else
            {
                _vehicleSearchFilters.CarTypes = new List<int>();
            }

            // Year bounds follow the price rule: they are sent only when they differ from the
            // slider ends. The constructor sets the slider values, so the null-forgiving access
            // relies on that.
            if (MinYear is not null && !MinYear.Value.Equals(MinYearSliderValue!.Value))
            {
                _vehicleSearchFilters.YearFrom = (int)MinYear.Value;
            }
            else
            {
                _vehicleSearchFilters.YearFrom = null;
            }
            
            if (MaxYear is not null && !MaxYear.Value.Equals(MaxYearSliderValue!.Value))
            {
                _vehicleSearchFilters.YearTo = (int)MaxYear.Value;
            }
            else
            {
                _vehicleSearchFilters.YearTo = null;
            }
            
            // InitializeAsync reads these same two keys when the page is opened with them.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {"VehicleSearchFilters",_vehicleSearchFilters},
                {"SortAndDisplayModel",_vehicleSortAndDisplayModel},
            });
        }
        
        /// <summary>
        /// Clears the stored filters through SetFilters(true), restores Nearest and PerDay on an
        /// existing sort model, then returns both objects at once. When no filter or sort object
        /// was passed in, null is sent for it.
        /// </summary>
        private async Task ExecuteResetCommand()
        {
            await SetFilters(true);

            if (_vehicleSortAndDisplayModel is not null)
            {
                _vehicleSortAndDisplayModel.SelectedSortBy = VehicleSortBy.Nearest;
                _vehicleSortAndDisplayModel.SelectedPricingPer = PricingPer.PerDay;
            }
            
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {"VehicleSearchFilters",_vehicleSearchFilters},
                {"SortAndDisplayModel",_vehicleSortAndDisplayModel},
            });
        }
        
        /// <summary>
        /// Copies stored values into the screen. With reset, or when no filter object exists, the
        /// stored filters are cleared if present. A missing object leaves reset false, and each
        /// Set* method then falls back to defaults through its null pattern. Otherwise reset
        /// becomes true when both objects report zero used filters, which puts every section at its
        /// defaults. The Set* calls need the lists from LoadFilters, and the makes step is awaited
        /// because it may fetch models.
        /// </summary>
        private async Task SetFilters(bool reset = false)
        {
            if (reset || _vehicleSearchFilters is null)
            {
                _vehicleSearchFilters?.ResetFilters();
            }
            else
            {
                reset = ((_vehicleSearchFilters.GetNumOfUsedFilters()) == 0 && (_vehicleSortAndDisplayModel?.GetNumOfUsedSortAndDisplay() ?? 0) == 0);
            }
            
            SetSorting(reset);
            SetPriceDisplay(reset);
            SetTransmissionType(reset);
            SetPricingRange(reset);
            SetCityAndArea(reset);
            SetDeliverability(reset);
            await SetMakesAndModels(reset);
            SetVehicleType(reset);
            SetYearsRange(reset);
        }
        
        [MemberNotNull(nameof(Makes))]
        [MemberNotNull(nameof(Cities))]
        [MemberNotNull(nameof(VehiclesTypes))]
        private async Task LoadFilters()
        {
            // The three lookups start together and are awaited as a group; the awaits after that
            // only read finished results. If any lookup fails, the exception surfaces here and
            // none of the lists is assigned. Missing Data becomes an empty list, which keeps the
            // MemberNotNull promise.
            var vehicleMakesTask = _lookups.GetVehicleMakes(false);
            var cityAreasTask = _lookups.GetCitiesAreas();
            var vehicleTypesTask = _lookups.GetVehiclesTypes();
            
            await Task.WhenAll(vehicleMakesTask, cityAreasTask, vehicleTypesTask);

            var vehicleMakesResponse = await vehicleMakesTask;
            var vehicleTypesResponse = await vehicleTypesTask;
            var cityAreasResponse = await cityAreasTask;

            Makes = vehicleMakesResponse.Data ?? new List<BaseMake>();
            Cities = cityAreasResponse.Data ?? new List<CityAreas>();
            VehiclesTypes = vehicleTypesResponse.Data ?? new List<VehicleType>();
        }

        /// <summary>
        /// Order matters here: the stored objects must be in place and the lists loaded before
        /// SetFilters maps stored codes onto list items.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (parameters.TryGetValue("VehicleSearchFilters", out VehicleSearchFilters? vehicleSearchFilters))
            {
                _vehicleSearchFilters = vehicleSearchFilters;
            }
            
            if (parameters.TryGetValue("SortAndDisplayModel", out SortAndDisplayModel? sortAndDisplayModel))
            {
                _vehicleSortAndDisplayModel = sortAndDisplayModel;
            }
            
            await LoadFilters();
            
            await SetFilters();
        }
        #endregion
        
        #region -- Private methods
        
        /// <summary>
        /// Rebuilds the six sort options unticked, then sets SelectedSortBy from the stored model,
        /// or to Nearest on reset or when there is none. The collection instance stays the same, so
        /// the constructor subscription marks the new items when this assignment raises a change of
        /// SelectedSortBy.
        /// </summary>
        private void SetSorting(bool reset)
        {
            SortByOptions.Clear();

            SortByOptions.AddRange(new
                []
                {
                    new CheckedModel { Id = (int) VehicleSortBy.Nearest, IsSelected = false, Name = AppResource.Nearest, SelectedIcon = "selected_nearby", UnSelectedIcon = "unselected_nearby"},
                    new CheckedModel { Id = (int) VehicleSortBy.Featured, IsSelected = false, Name = AppResource.featured, SelectedIcon = "selected_featured", UnSelectedIcon = "unselected_featured"},
                    new CheckedModel { Id = (int) VehicleSortBy.RecentlyAdded, IsSelected = false, Name = AppResource.mostRecent, SelectedIcon = "selectedLatest", UnSelectedIcon = "unselectedLatest"},
                    new CheckedModel { Id = (int) VehicleSortBy.PricesLowToHigh, IsSelected = false, Name = AppResource.pricesLowToHigh, SelectedIcon = "selectedLowToHighPrices", UnSelectedIcon = "unselectedLowToHighPrices"},
                    new CheckedModel { Id = (int) VehicleSortBy.PricesHighToLow, IsSelected = false, Name = AppResource.pricesHighToLow, SelectedIcon = "selectedHighToLowPrices", UnSelectedIcon = "unselectedHighToLowPrices"},
                    new CheckedModel { Id = (int) VehicleSortBy.MostViewed, IsSelected = false, Name = AppResource.mostViewed, SelectedIcon = "selected_most_viewed", UnSelectedIcon = "unselected_most_viewed"}
                }
            );

            SelectedSortBy = (reset || _vehicleSortAndDisplayModel is null)
                ? VehicleSortBy.Nearest
                : _vehicleSortAndDisplayModel.SelectedSortBy;
           
        }
        
        /// <summary>
        /// PerDay starts ticked in the rebuilt list; when SelectedPricingDisplay changes, the
        /// constructor subscription moves the tick.
        /// </summary>
        private void SetPriceDisplay(bool reset)
        {
            PricingDisplayOptions.Clear();

            PricingDisplayOptions.AddRange(new
                []
                {
                    new CheckedModel { Id = (int) PricingPer.PerDay, IsSelected = true, Name = AppResource.dayHeader },
                    new CheckedModel { Id = (int) PricingPer.PerWeek, IsSelected = false, Name = AppResource.weekHeader },
                    new CheckedModel { Id = (int) PricingPer.PerMonth, IsSelected = false, Name = AppResource.monthHeader }
                }
            );

            SelectedPricingDisplay = (reset || _vehicleSortAndDisplayModel is null)
                ? PricingPer.PerDay
                : _vehicleSortAndDisplayModel.SelectedPricingPer;
        }
        
        private void SetTransmissionType(bool reset)
        {
            TransmissionTypeOptions.Clear();
            
            TransmissionTypeOptions.AddRange(new
                []
                {
                    new CheckedModel { Id = (int) TransmissionType.Manual, Name = AppResource.manual, IsSelected = false},
                    new CheckedModel { Id = (int) TransmissionType.Automatic, Name = AppResource.automatic, IsSelected = false}
                }
            );

            // The stored value, or Default on reset or when there is no filter object.
            var transmissionType = reset || _vehicleSearchFilters is null
                ? TransmissionType.Default
                : _vehicleSearchFilters.TransmissionType;
            
            // The stored value goes through the same rules as a tap, so the result depends on the
            // current selection. On first load SelectedTransmissionType is still null and the
            // stored value is taken as it is, so a stored Both gives Both. When a single
            // transmission is already selected, an equal value gives Default and a different one
            // gives Both.
            SelectedTransmissionType = SelectedTransmissionType switch
            {
                null or TransmissionType.Default => transmissionType,
                
                TransmissionType.Both => transmissionType switch
                {
                    TransmissionType.Automatic => TransmissionType.Manual,
                    TransmissionType.Manual => TransmissionType.Automatic,
                    _ => SelectedTransmissionType
                },
                
                _ => transmissionType == SelectedTransmissionType ? TransmissionType.Default : TransmissionType.Both
            };

            // The vehicle details section opens when a transmission filter is active.
            IsVehicleDetailsOpen = IsVehicleDetailsOpen || (SelectedTransmissionType != TransmissionType.Default);
        }
        
        /// <summary>
        /// Each bound comes from the stored PriceRange when that side is set, otherwise from its
        /// slider end. Example: a stored From of 200 with To unset gives MinPrice 200 and MaxPrice
        /// 10000, so the pricing section opens.
        /// </summary>
        private void SetPricingRange(bool reset)
        {
            if (reset || _vehicleSearchFilters is not {PriceRange.From: not null } )
            {
                MinPrice = MinPriceSliderValue;
            }
            else
            {
                MinPrice = _vehicleSearchFilters.PriceRange!.From ?? 0;
            }
            
            if (reset || _vehicleSearchFilters is not {PriceRange.To: not null } )
            {
                MaxPrice = MaxPriceSliderValue;
            }
            else
            {
                MaxPrice = _vehicleSearchFilters.PriceRange!.To ?? MaxPriceRangeValue;
            }

            IsPricingOpen = IsPricingOpen
                            || (MinPrice != MinPriceSliderValue || MaxPrice != MaxPriceSliderValue);

        }
        
        private void SetCityAndArea(bool reset)
        {
            // Without stored city codes, both selections become empty lists. Otherwise each code
            // is resolved against Cities and unknown codes are dropped: codes for cities X and Y,
            // where only X is in Cities, select X alone.
            if (reset || _vehicleSearchFilters is not { CityCodes.Count: > 0 })
            {
                SelectedCities = new List<CityAreas>();
                SelectedAreas = new List<Area>();
            }
            else
            {
                SelectedCities = _vehicleSearchFilters.CityCodes.Select(cityCode =>
                        Cities.FirstOrDefault(x => x.CityCode.Equals(cityCode)))
                    .Where(c => c is not null).ToList();
                
                // Areas are resolved only within the resolved cities, so an area code whose city
                // was dropped or not stored is ignored.
                if (reset || _vehicleSearchFilters is not { AreaCodes.Count: > 0} || SelectedCities.Count == 0)
                {
                    SelectedAreas = new List<Area>();
                }
                else
                {
                    var allAreasInSelectedCities = SelectedCities.SelectMany(city => city.Areas).ToArray();
                    SelectedAreas = _vehicleSearchFilters.AreaCodes.Select(areaCode =>
                        allAreasInSelectedCities.FirstOrDefault(area => area.AreaCode.Equals(areaCode))).Where(a => a is not null).ToList();
                }
            }

            IsLocationDetailsOpen = IsLocationDetailsOpen || SelectedCities.Count > 0 || SelectedAreas.Count > 0;
        }
        
        private void SetDeliverability(bool reset)
        {
            // Delivery is on only when not resetting and the stored flag is true; a null flag
            // counts as off.
            IsDeliveryAvailable = !reset && (_vehicleSearchFilters?.DeliverToLocation == true);
            
            IsLocationDetailsOpen = IsLocationDetailsOpen || IsDeliveryAvailable;
        }
        
        /// <summary>
        /// Makes are matched by ordinal MakeCode comparison, and unknown codes are dropped.
        /// Assigning SelectedMakes already starts the constructor's Models reload, but this method
        /// fetches the models itself and awaits them so SelectedModels is set before SetFilters
        /// goes on. Stored model codes not returned for the selected makes are dropped. A failed
        /// fetch is not caught here and passes to the caller.
        /// </summary>
        private async Task SetMakesAndModels(bool reset)
        {
            if (reset || _vehicleSearchFilters is not {MakeCodes.Count: > 0 })
            {
                SelectedMakes = new List<BaseMake>();
                SelectedModels = new List<VehicleModel>();
            }
            else
            {
                SelectedMakes = _vehicleSearchFilters.MakeCodes.Select(makeCode =>
                        Makes.FirstOrDefault(x => string.Equals(x.MakeCode, makeCode, StringComparison.Ordinal))).Where(m => m is not null)
                    .ToList();

                // Stored model codes that are empty or null mean no model selection.
                if (_vehicleSearchFilters.ModelCodes is { Count: 0 } || _vehicleSearchFilters.ModelCodes is null)
                {
                    SelectedModels = new List<VehicleModel>();
                }
                else
                {
                    var response = await _vehicleService.GetVehicleModels(SelectedMakes.Select(make => make.MakeCode).ToList());
                    SelectedModels = response.Data?.Where(model => _vehicleSearchFilters.ModelCodes.Contains(model.ModelCode)).ToList() ?? new List<VehicleModel>();
                }
            }
            
            IsVehicleDetailsOpen = IsVehicleDetailsOpen || SelectedMakes.Count > 0 || SelectedModels.Count > 0;
        }
        
        private void SetVehicleType(bool reset)
        {
            if (reset || _vehicleSearchFilters is not {CarTypes.Count: > 0 })
            {
                SelectedVehicleTypes = new List<VehicleType>();
            }
            else
            {
                // Types are matched by ShapeId; unknown ids are dropped.
                SelectedVehicleTypes = _vehicleSearchFilters.CarTypes.Select(carTypeId =>
                        VehiclesTypes.FirstOrDefault(x => x.ShapeId == carTypeId))
                    .Where(vt => vt is not null).ToList();
            }

            IsVehicleDetailsOpen = IsVehicleDetailsOpen || SelectedVehicleTypes.Count > 0;
        }
        
        /// <summary>
        /// Stored years are used when either bound is set, and a missing side falls back to its
        /// slider end: with only YearFrom stored, MinYear takes that year and MaxYear the slider
        /// maximum. On reset or with no stored year, both take the slider ends.
        /// </summary>
        private void SetYearsRange(bool reset)
        {
            if (reset || _vehicleSearchFilters is not ({ YearFrom: not null } or { YearTo: not null }))
            {
                MinYear = MinYearSliderValue;
                MaxYear = MaxYearSliderValue;
            }
            else
            {
                MinYear = _vehicleSearchFilters.YearFrom ?? MinYearSliderValue;
                MaxYear = _vehicleSearchFilters.YearTo ?? MaxYearSliderValue;
            }
            
            // The section also opens when either year differs from its slider end.
            IsVehicleDetailsOpen = IsVehicleDetailsOpen
                                   || (MinYear != MinYearSliderValue || MaxYear != MaxYearSliderValue);
        }
        #endregion
    }
}
