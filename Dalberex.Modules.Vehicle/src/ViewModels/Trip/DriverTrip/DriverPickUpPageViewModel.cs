/*
 * Drives the driver pick-up inspection screen: it collects a fuel level, a mileage reading, six
 * vehicle photos and optional exterior and interior issue entries, then submits them to start the
 * trip. Trip and vehicle details arrive through InitializeAsync, and each assignment of
 * TripDetails seeds any still-empty fields and the two issue caches. Photo properties feed
 * observables that produce display sources and validatable path strings; those paths, the fuel and
 * mileage values and the issue readiness streams together decide when PickUpCarCommand can run.
 * Issue entries live in keyed SourceCaches bound to read-only collections for the view, and the
 * view adds photos to entries or removes them by setting index properties that trigger commands.
 * All commands share one busy state and report failures through the Exceptions stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Converters;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Converters;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using DynamicData;
using DynamicData.Binding;
using EnumsNET;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;

public sealed partial class DriverPickUpPageViewModel : ReactivePageViewModel
{
    /// <summary>
    /// Keys issue entries by their Index, so each cache holds at most one entry per index, and
    /// lookups, removals and EditDiff all match entries on it.
    /// </summary>
    private static readonly Func<InspectionIssues, int> _keyGetter = 
        inspectionIssue => inspectionIssue.Index;
    
    /// <summary>
    /// Treats two issue entries as equal when their Index matches. EditDiff uses it, so an incoming
    /// entry whose index is already cached counts as unchanged and the cached object, with any text
    /// or photo the driver added, stays in place.
    /// </summary>
    private static readonly Func<InspectionIssues, InspectionIssues, bool>
        _inspectionIssueComparer = (first, second) => first.Index == second.Index;
    
    private readonly IExceptionHandler _exceptionHandler;
    /// <summary>
    /// Read only by ExecuteContactTripCommand, for the contact phone number.
    /// </summary>
    private readonly IConfigurationsManager _configurationsManager;
    private readonly IUserSettingsManager _userSettingsManager;
    private readonly IAdjustEventTracker _adjustEventTracker;
    /// <summary>
    /// Takes photos and deletes images for the six vehicle slots and for the issue entries.
    /// </summary>
    private readonly IMediaHelper _mediaHelper;
    /// <summary>
    /// Used only by the two remove commands, to delete the uploaded photo of a removed issue.
    /// </summary>
    private readonly IBlobService _blobService;
    /// <summary>
    /// Called once per pick-up, when the inspection is submitted.
    /// </summary>
    private readonly ITripService _tripService;
    private readonly IVehicleService _vehicleService;
    
    /// <summary>
    /// Editable source of exterior issue entries. The constructor sorts, filters and binds its
    /// contents into _exteriorInspectionIssues, so the view sees changes only through that
    /// read-only collection.
    /// </summary>
    private readonly SourceCache<InspectionIssues, int> _exteriorInspectionIssuesCache;
    /// <summary>
    /// Filled by Bind in the constructor; holds the non-deleted exterior entries in ascending Index
    /// order and is updated on the main thread.
    /// </summary>
    private readonly ReadOnlyObservableCollection<InspectionIssues> _exteriorInspectionIssues;
    
    /// <summary>
    /// Interior counterpart of the exterior cache, wired the same way.
    /// </summary>
    private readonly SourceCache<InspectionIssues, int> _interiorInspectionIssuesCache;
    private readonly ReadOnlyObservableCollection<InspectionIssues> _interiorInspectionIssues;

    /// <summary>
    /// Each assignment runs the constructor's seeding subscription, which fills empty fields and
    /// may load the issue caches.
    /// </summary>
    [Reactive] public DriverTripDetails TripDetails { get; set; }
    /// <summary>
    /// Read when submitting, for the commission calculation, and passed on to the success page.
    /// </summary>
    [Reactive] public BrowseVehicleDetails VehicleDetails { get; set; }

    /// <summary>
    /// Picker options; each Code is the int value of a FuelTankLevel and is matched against
    /// FuelLevel.Value in both directions.
    /// </summary>
    [Reactive] public ObservableCollection<BaseLookupClass> AllFuelTankLevels { get; set; }
    /// <summary>
    /// Kept in step with FuelLevel.Value by two constructor subscriptions; null means no level is
    /// selected.
    /// </summary>
    [Reactive] public BaseLookupClass SelectedGasLevel { get; set; }
    [Reactive] public ValidatableObject<FuelTankLevel?> FuelLevel { get; set; }
    /// <summary>
    /// Text as typed; readiness requires it to pass validation and to parse as an int after
    /// ConvertToInvariantCulture.
    /// </summary>
    [Reactive] public ValidatableObject<string> Mileage { get; set; }

    /// <summary>
    /// Each photo slot has four members: the freshly taken file, the server-side Image, the display
    /// source derived from both, and the validatable path string derived from both. Only the first
    /// two are written directly.
    /// </summary>
    [Reactive] public MediaFile OnDiskDashboardImage { get; set; }
    [Reactive] public Image CurrentDashboardImage { get; set; }
    /// <summary>
    /// Produced by ImageSourceProducer, where a freshly taken file takes precedence over
    /// CurrentDashboardImage.
    /// </summary>
    [ObservableAsProperty] public ImageSource DashboardImage { get; }
    /// <summary>
    /// Written only by the constructor subscription through ImageCodeExtractor; the required check
    /// on it gates pick-up.
    /// </summary>
    [Reactive] public ValidatableObject<string> DashboardImagePath { get; set; }

    [Reactive] public MediaFile OnDiskFrontImage { get; set; }
    [Reactive] public Image CurrentFrontImage { get; set; }
    [ObservableAsProperty] public ImageSource FrontImage { get; }
    [Reactive] public ValidatableObject<string> FrontImagePath { get; set; }

    [Reactive] public MediaFile OnDiskBackImage { get; set; }
    [Reactive] public Image CurrentBackImage { get; set; }
    [ObservableAsProperty] public ImageSource BackImage { get; }
    [Reactive] public ValidatableObject<string> BackImagePath { get; set; }

    [Reactive] public MediaFile OnDiskLeftImage { get; set; }
    [Reactive] public Image CurrentLeftImage { get; set; }
    [ObservableAsProperty] public ImageSource LeftImage { get; }
    [Reactive] public ValidatableObject<string> LeftImagePath { get; set; }
    
    [Reactive] public MediaFile OnDiskRightImage { get; set; }
    [Reactive] public Image CurrentRightImage { get; set; }
    [ObservableAsProperty] public ImageSource RightImage { get; }
    [Reactive] public ValidatableObject<string> RightImagePath { get; set; }
    
    [Reactive] public MediaFile OnDiskRoofImage { get; set; }
    [Reactive] public Image CurrentRoofImage { get; set; }
    [ObservableAsProperty] public ImageSource RoofImage { get; }
    [Reactive] public ValidatableObject<string> RoofImagePath { get; set; }

    /// <summary>
    /// True once issues are being reported, or set automatically when trip details bring existing
    /// inspections. While false, issue readiness is ignored and no inspections are submitted.
    /// </summary>
    [Reactive] public bool IsClaimChosen { get; set; }
    
    /// <summary>
    /// One-entry option list for the exterior issue selector, paired by position with
    /// SelectedExteriorIssue.
    /// </summary>
    [Reactive] public ObservableCollection<BaseLookup> ExteriorIssue { get; set; }
    /// <summary>
    /// One flag per option, starting false; IsThereExteriorIssues is true when any flag is true.
    /// </summary>
    [Reactive] public ObservableCollection<bool> SelectedExteriorIssue { get; set; }
    /// <summary>
    /// Derived from SelectedExteriorIssue; decides whether exterior entries count toward readiness
    /// and are submitted.
    /// </summary>
    [ObservableAsProperty] public bool IsThereExteriorIssues { get; set; }
    /// <summary>
    /// Index of the exterior entry whose photo to capture. Changing it to 0 or more runs
    /// CaptureExteriorInspectionIssuesCommand; -1 means none.
    /// </summary>
    [Reactive] public int AddExteriorIssueIndex { get; set; }
    /// <summary>
    /// Key of the exterior entry to remove. Changing it to 0 or more runs
    /// RemoveExteriorIssueCommand.
    /// </summary>
    [Reactive] public int RemoveExteriorIssueIndex { get; set; }
    public ReadOnlyObservableCollection<InspectionIssues> ExteriorInspectionIssues => _exteriorInspectionIssues;

    /// <summary>
    /// Interior members below play the same roles as the exterior ones above.
    /// </summary>
    [Reactive] public ObservableCollection<BaseLookup> InteriorIssue { get; set; }
    [Reactive] public ObservableCollection<bool> SelectedInteriorIssue { get; set; }
    [ObservableAsProperty] public bool IsThereInteriorIssues { get; }
    [Reactive] public int AddInteriorIssueIndex { get; set; }
    [Reactive] public int RemoveInteriorIssueIndex { get; set; }
    public ReadOnlyObservableCollection<InspectionIssues> InteriorInspectionIssues => _interiorInspectionIssues;

    public ReactiveCommand<Unit, Unit> AddExteriorIssueCommand { get; }
    public ReactiveCommand<Unit, Unit> RemoveExteriorIssueCommand { get; }

    public ReactiveCommand<Unit, Unit> AddInteriorIssueCommand { get; }
    public ReactiveCommand<Unit, Unit> RemoveInteriorIssueCommand { get; }

    /// <summary>
    /// Each access builds a new RequiredValidationCommand over FuelLevel; the readiness check runs
    /// it before reading FuelLevel.Validate().
    /// </summary>
    public DelegateCommand FuelLevelValidationCommand =>
        new RequiredValidationCommand<FuelTankLevel?>(FuelLevel, AppResource.gasLevel);

    public DelegateCommand MileageValidationCommand =>
        new RequiredValidationCommand<string>(Mileage, AppResource.mileage);

    public DelegateCommand DashboardImageValidationCommand =>
        new RequiredValidationCommand<string>(DashboardImagePath, AppResource.Dashboard);

    /// <summary>
    /// The five outside photos share the image label and add-photo text, while the dashboard
    /// command uses its own label.
    /// </summary>
    public DelegateCommand FrontImageValidationCommand => 
        new RequiredValidationCommand<string>(FrontImagePath, AppResource.image, AppResource.addPhoto);

    public DelegateCommand BackImageValidationCommand => 
        new RequiredValidationCommand<string>(BackImagePath, AppResource.image, AppResource.addPhoto);

    public DelegateCommand LeftImageValidationCommand => 
        new RequiredValidationCommand<string>(LeftImagePath, AppResource.image, AppResource.addPhoto);
    
    public DelegateCommand RightImageValidationCommand => 
        new RequiredValidationCommand<string>(RightImagePath, AppResource.image, AppResource.addPhoto);
    
    public DelegateCommand RoofImageValidationCommand => 
        new RequiredValidationCommand<string>(RoofImagePath, AppResource.image, AppResource.addPhoto);

    /// <summary>
    /// Each capture command either takes a first photo for its slot or opens the preview page for
    /// the existing one.
    /// </summary>
    public ReactiveCommand<Unit, Unit> CaptureDashboardCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureFrontCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureBackCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureLeftCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureRightCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureRoofCommand { get; }
    
    /// <summary>
    /// Run through AddExteriorIssueIndex and AddInteriorIssueIndex rather than bound directly in
    /// the view.
    /// </summary>
    public ReactiveCommand<Unit, Unit> CaptureExteriorInspectionIssuesCommand { get; }
    public ReactiveCommand<Unit, Unit> CaptureInteriorInspectionIssuesCommand { get; }

    /// <summary>
    /// Can run only while no other command runs, all required pick-up fields pass, and the issue
    /// sections are ready.
    /// </summary>
    public ReactiveCommand<Unit, Unit> PickUpCarCommand { get; }
    public ReactiveCommand<Unit, Unit> ContactTripCommand { get; }
    
    public DelegateCommand ValidateExteriorIssueCommand { get; set; }
    public DelegateCommand ValidateExteriorImageCommand { get; set; }
    
    public DelegateCommand ValidateInteriorIssueCommand { get; set; }
    public DelegateCommand ValidateInteriorImageCommand { get; set; }

    /// <summary>
    /// Builds all reactive wiring up front: caches, lookup lists, two-way fuel binding, photo
    /// pipelines, issue pipelines, seeding from TripDetails, commands with their triggers, and the
    /// pick-up readiness chain. Subscriptions are tied to Disposal, and each command is created
    /// before the trigger that invokes it.
    /// </summary>
    public DriverPickUpPageViewModel(
        INavigationService navigationService,
        ICultureManager cultureManager,
        IExceptionHandler exceptionHandler,
        IConfigurationsManager configurationsManager,
        IUserSettingsManager userSettingsManager,
        IAdjustEventTracker adjustEventTracker,
        IMediaHelper mediaHelper,
        IBlobService blobService,
        ITripService tripService,
        IVehicleService vehicleService) : base(navigationService, cultureManager)
    {
        // Both caches exist before any pipeline below connects to them.
        _exteriorInspectionIssuesCache = new SourceCache<InspectionIssues, int>(_keyGetter);
        _interiorInspectionIssuesCache = new SourceCache<InspectionIssues, int>(_keyGetter);
        
        _exceptionHandler = exceptionHandler;
        _configurationsManager = configurationsManager;
        _userSettingsManager = userSettingsManager;
        _adjustEventTracker = adjustEventTracker;
        _mediaHelper = mediaHelper;
        _blobService = blobService;
        _tripService = tripService;
        _vehicleService = vehicleService;

        // Starting at -1 keeps the Where(index >= 0) filters below from firing commands on
        // WhenAnyValue's initial emission.
        AddExteriorIssueIndex = -1;
        RemoveExteriorIssueIndex = -1;

        AddInteriorIssueIndex = -1;
        RemoveInteriorIssueIndex = -1;

        // Codes are the int values of FuelTankLevel, so the fuel subscriptions convert between
        // picker item and enum by casting.
        AllFuelTankLevels = new ObservableCollection<BaseLookupClass>
        {
            new BaseLookupClass(AppResource.fullTank, (int) FuelTankLevel.FullTank),
            new BaseLookupClass(AppResource.threeQuartersTank, (int) FuelTankLevel.ThreeQuartersTank),
            new BaseLookupClass(AppResource.halfTank, (int) FuelTankLevel.HalfTank),
            new BaseLookupClass(AppResource.quarterTank, (int) FuelTankLevel.QuarterTank),
            new BaseLookupClass(AppResource.emptyTank, (int) FuelTankLevel.EmptyTank)
        };

        // The exterior option's value is the enum name, while the interior option below uses the
        // enum's description text.
        ExteriorIssue = new ObservableCollection<BaseLookup>
        {
            new BaseLookup(AppResource.exterior, VehicleView.Exterior.ToString()),
        };
        // One false flag per option, so neither section starts selected.
        SelectedExteriorIssue = new ObservableCollection<bool>(Enumerable.Repeat(false, 1));

        InteriorIssue = new ObservableCollection<BaseLookup>
        {
            new BaseLookup(AppResource.interior, VehicleView.Interior.AsString(EnumFormat.Description)!),
        };
        SelectedInteriorIssue = new ObservableCollection<bool>(Enumerable.Repeat(false, 1));

        // Fresh validatable holders; the subscriptions below write into their Value.
        FuelLevel = new ValidatableObject<FuelTankLevel?>();
        Mileage = new ValidatableObject<string>();
        DashboardImagePath = new ValidatableObject<string>();
        FrontImagePath = new ValidatableObject<string>();
        BackImagePath = new ValidatableObject<string>();
        LeftImagePath = new ValidatableObject<string>();
        RightImagePath = new ValidatableObject<string>();
        RoofImagePath = new ValidatableObject<string>();

        // Every command is created with Exceptions, so errors from command work reach the
        // exception handler through this subscription.
        Exceptions
            .Subscribe(exceptionHandler.Handle)
            .DisposeWith(Disposal);

        // Level to picker: a null level clears the selection; otherwise the item whose Code equals
        // the enum value is chosen, e.g. HalfTank selects the halfTank entry.
        this.WhenAnyValue(vm => vm.FuelLevel.Value)
            .Subscribe(fuelLevel =>
            {
                SelectedGasLevel = fuelLevel == null
                    ? null
                    : AllFuelTankLevels.FirstOrDefault(fuelTankLevel => fuelTankLevel.Code == (int) fuelLevel);
            })
            .DisposeWith(Disposal);
        
        // Picker to level: casts the chosen item's Code back to FuelTankLevel, and clearing the
        // picker clears the level.
        this.WhenAnyValue(vm => vm.SelectedGasLevel)
            .Subscribe(selectedGasLevel =>
            {
                FuelLevel.Value = selectedGasLevel == null ? null : (FuelTankLevel) selectedGasLevel.Code;
            })
            .DisposeWith(Disposal);
        
        // Each slot combines its on-disk file and server Image into one tuple stream that emits
        // again whenever either changes.
        var dashboardImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskDashboardImage, vm => vm.CurrentDashboardImage);
        var frontImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskFrontImage, vm => vm.CurrentFrontImage);
        var backImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskBackImage, vm => vm.CurrentBackImage);
        var leftImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskLeftImage, vm => vm.CurrentLeftImage);
        var rightImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskRightImage, vm => vm.CurrentRightImage);
        var roofImageObservable = this.WhenAnyValue(
            vm => vm.OnDiskRoofImage, vm => vm.CurrentRoofImage);

        // The same tuple stream feeds two outputs per slot: the display ImageSource and the path
        // string that validation reads.
        dashboardImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.DashboardImage)
            .DisposeWith(Disposal);

        // Because ImageCodeExtractor prefers the server Image, the path is its ImageCode or Url
        // when present and the local file path only otherwise.
        dashboardImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => DashboardImagePath.Value = s)
            .DisposeWith(Disposal);

        frontImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.FrontImage)
            .DisposeWith(Disposal);

        frontImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => FrontImagePath.Value = s)
            .DisposeWith(Disposal);

        backImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.BackImage)
            .DisposeWith(Disposal);

        backImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => BackImagePath.Value = s)
            .DisposeWith(Disposal);

        leftImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.LeftImage)
            .DisposeWith(Disposal);

        leftImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => LeftImagePath.Value = s)
            .DisposeWith(Disposal);

        rightImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.RightImage)
            .DisposeWith(Disposal);

        rightImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => RightImagePath.Value = s)
            .DisposeWith(Disposal);
        
        roofImageObservable
            .Select(ImageSourceProducer)
            .ToPropertyEx(this, vm => vm.RoofImage)
            .DisposeWith(Disposal);

        roofImageObservable
            .Select(ImageCodeExtractor)
            .Subscribe(s => RoofImagePath.Value = s)
            .DisposeWith(Disposal);

        // Publish gives one shared subscription to the cache; Connect is called only after every
        // downstream pipeline is built, so all of them receive the first change set.
        var exteriorInspectionsObservable = _exteriorInspectionIssuesCache
            .Connect()
            .Publish();

        // Entries are sorted by Index and deleted ones dropped, then delivered on the main thread
        // because the result is bound to the view.
        var exteriorIssueObservable = exteriorInspectionsObservable
            .Sort(SortExpressionComparer<InspectionIssues>.Ascending(i => i.Index))
            .Filter(i => !i.MarkedAsDeleted, true)
            .ObserveOn(RxApp.MainThreadScheduler);

        // True when any selection flag is true, e.g. [false] gives false and [true] gives true;
        // DistinctUntilChanged drops repeated values.
        SelectedExteriorIssue.ToObservableChangeSet().ToCollection()
            .Select(x => x.Any(y => y))
            .DistinctUntilChanged()
            .ToPropertyEx(this, vm => vm.IsThereExteriorIssues)
            .DisposeWith(Disposal);

        // Bind fills _exteriorInspectionIssues; DisposeMany disposes entries as they leave the
        // stream.
        exteriorIssueObservable
            .Bind(out _exteriorInspectionIssues)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposal);
        
        // Body readiness is re-evaluated whenever an entry's body validity changes. An empty list
        // is ready, since All is true for no items, and StartWith(true) gives CombineLatest a
        // value before the first change set arrives.
        var exteriorIssuesBodyReadyObservable = exteriorIssueObservable
            .AutoRefresh(i => i.BodyValidatableObject.IsValid)
            .ToCollection()
            .Select(x => x.All(i =>
            {
                // Deleted entries never block readiness.
                if (i.MarkedAsDeleted)
                {
                    return true;
                }
                
                // Runs the required command on the entry so its validation state is refreshed
                // before IsValid is read.
                new RequiredValidationCommand<string>(i.BodyValidatableObject, AppResource.field).TryExecuteCommand();
                return i.MarkedAsDeleted || i.BodyValidatableObject.IsValid;
            }))
            .StartWith(true);

        // Image readiness works the same way on ImageSourcePath, which holds the entry photo's
        // code or local path; an entry with no photo fails it.
        var exteriorIssuesImageReadyObservable = exteriorIssueObservable
            .AutoRefresh(i => i.ImageSourcePath.IsValid)
            .ToCollection()
            .Select(x => x.All(i =>
            {
                if (i.MarkedAsDeleted)
                {
                    return true;
                }
                
                new RequiredValidationCommand<string>(i.ImageSourcePath, AppResource.image).TryExecuteCommand();
                return i.MarkedAsDeleted || i.ImageSourcePath.IsValid;
            }))
            .StartWith(true);
        
        // Starts the shared exterior stream now that all its subscribers are attached.
        exteriorInspectionsObservable.Connect();
        
        // The interior pipeline mirrors the exterior one step for step.
        var interiorInspectionsObservable = _interiorInspectionIssuesCache.Connect()
            .Publish();

        var interiorIssueObservable = interiorInspectionsObservable
            .Sort(SortExpressionComparer<InspectionIssues>.Ascending(i => i.Index))
            .Filter(i => !i.MarkedAsDeleted, true)
            .ObserveOn(RxApp.MainThreadScheduler);

        SelectedInteriorIssue.ToObservableChangeSet().ToCollection()
            .Select(x => x.Any(y => y))
            .DistinctUntilChanged()
            .ToPropertyEx(this, vm => vm.IsThereInteriorIssues)
            .DisposeWith(Disposal);

        interiorIssueObservable
            .Bind(out _interiorInspectionIssues)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposal);
        
        var interiorIssuesBodyReadyObservable = interiorIssueObservable
            .AutoRefresh(i => i.BodyValidatableObject.IsValid)
            .ToCollection()
            .Select(x => x.All(i =>
            {
                if (i.MarkedAsDeleted)
                {
                    return true;
                }
                
                new RequiredValidationCommand<string>(i.BodyValidatableObject, AppResource.field).TryExecuteCommand();
                return i.MarkedAsDeleted || i.BodyValidatableObject.IsValid;
            }))
            .StartWith(true);

        var interiorInspectionsImageReadyObservable = interiorIssueObservable
            .AutoRefresh(i => i.ImageSourcePath.IsValid)
            .ToCollection()
            .Select(x => x.All(i =>
            {
                if (i.MarkedAsDeleted)
                {
                    return true;
                }
                
                new RequiredValidationCommand<string>(i.ImageSourcePath, AppResource.image).TryExecuteCommand();
                return i.MarkedAsDeleted || i.ImageSourcePath.IsValid;
            }))
            .StartWith(true);
        
        // Starts the shared interior stream after its subscribers are attached.
        interiorInspectionsObservable.Connect();

        // Runs on each TripDetails assignment. Each ??= fills a field only while it is still null,
        // so values already entered or photographed survive a later TripDetails.
        this.WhenAnyValue(vm => vm.TripDetails)
            .Subscribe(tripDetails =>
            {
                // Takes the start fuel level only when it has a value that is a defined
                // FuelTankLevel member; an undefined number leaves FuelLevel null.
                FuelLevel.Value ??= tripDetails?.FuelTankLevelAtStart is { } && 
                                    EnumsNET.Enums.IsDefined(
                                        typeof(FuelTankLevel),
                                        tripDetails.FuelTankLevelAtStart.Value)
                    ? (FuelTankLevel) tripDetails.FuelTankLevelAtStart
                    : null;

                // The start odometer becomes culture-formatted text; a null odometer leaves
                // Mileage null.
                Mileage.Value ??= tripDetails?.OdometerAtStart
                    ?.ToString()
                    .ConvertToCurrentCulture();

                CurrentDashboardImage ??= tripDetails?.VehicleDashBoardImageAtStart;
                CurrentFrontImage ??= tripDetails?.VehicleFrontImageAtStart;
                CurrentBackImage ??= tripDetails?.VehicleBackImageAtStart;
                CurrentLeftImage ??= tripDetails?.VehicleLeftImageAtStart;
                CurrentRightImage ??= tripDetails?.VehicleRightImageAtStart;
                CurrentRoofImage ??= tripDetails?.VehicleRoofImageAtStart;

                // Exterior inspections are renumbered from 0 in their given order; a null list
                // yields none.
                var exteriorInspections = ConvertInspectionsToIssues(
                        tripDetails?.InspectionsAtStart?.Where(
                            inspection => inspection.VehicleView == (int) VehicleView.Exterior))
                    .ToArray();
                
                // Loads only when there are incoming inspections and either the section is
                // selected or the bound list is empty. EditDiff adds new indices, removes cached
                // ones absent from the incoming set, and keeps any entry whose index already
                // exists.
                if ((IsThereExteriorIssues && exteriorInspections.Length != 0) ||
                    (ExteriorInspectionIssues.Count == 0 && exteriorInspections.Length != 0))
                {
                    _exteriorInspectionIssuesCache.EditDiff(exteriorInspections, _inspectionIssueComparer);
                }
                
                var interiorInspections = ConvertInspectionsToIssues(
                        tripDetails?.InspectionsAtStart?.Where(
                            inspection => inspection.VehicleView == (int) VehicleView.Interior))
                    .ToArray();
                
                if ((IsThereInteriorIssues && interiorInspections.Length != 0) ||
                    (InteriorInspectionIssues.Count == 0 && interiorInspections.Length != 0))
                {
                    _interiorInspectionIssuesCache.EditDiff(interiorInspections, _inspectionIssueComparer);
                }

                // Only turns the flag on: if either cache holds entries the claim counts as
                // chosen, and a true value is never reset here.
                if (!IsClaimChosen)
                {
                    IsClaimChosen = _exteriorInspectionIssuesCache.Count > 0 || _interiorInspectionIssuesCache.Count > 0;
                }
            })
            .DisposeWith(Disposal);
        
        // The remove commands must exist before the index triggers below invoke them.
        AddExteriorIssueCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAddExteriorIssueCommand, NoCommandsIsExecuting, Exceptions);
        RemoveExteriorIssueCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRemoveExteriorIssueCommand, NoCommandsIsExecuting, Exceptions);
        
        // Fires only when the value changes to 0 or more, since WhenAnyValue emits on change.
        this.WhenAnyValue(vm => vm.RemoveExteriorIssueIndex)
            .Where(removeExteriorIssueIndex => removeExteriorIssueIndex >= 0)
            .Select(_ => Unit.Default)
            .InvokeCommand(RemoveExteriorIssueCommand)
            .DisposeWith(Disposal);
        
        AddInteriorIssueCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAddInteriorIssueCommand, NoCommandsIsExecuting, Exceptions);
        RemoveInteriorIssueCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRemoveInteriorIssueCommand, NoCommandsIsExecuting, Exceptions);
        
        this.WhenAnyValue(vm => vm.RemoveInteriorIssueIndex)
            .Where(removeInteriorIssueIndex => removeInteriorIssueIndex >= 0)
            .Select(_ => Unit.Default)
            .InvokeCommand(RemoveInteriorIssueCommand)
            .DisposeWith(Disposal);
        
        // All capture commands use NoCommandsIsExecuting as their can-execute stream.
        CaptureDashboardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureDashboardCommandCommand, NoCommandsIsExecuting, Exceptions);
        CaptureFrontCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureFrontCommand, NoCommandsIsExecuting, Exceptions);
        CaptureBackCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureBackCommand, NoCommandsIsExecuting, Exceptions);
        CaptureLeftCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureLeftCommand, NoCommandsIsExecuting, Exceptions);
        CaptureRightCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureRightCommand, NoCommandsIsExecuting, Exceptions);
        CaptureRoofCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureRoofCommand, NoCommandsIsExecuting, Exceptions);
        
        CaptureExteriorInspectionIssuesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureExteriorInspectionIssuesCommand, NoCommandsIsExecuting, Exceptions);
        
        // Setting AddExteriorIssueIndex to an entry's index runs the photo capture for that entry.
        this.WhenAnyValue(vm => vm.AddExteriorIssueIndex)
            .Where(addExteriorIssueIndex => addExteriorIssueIndex >= 0)
            .Select(_ => Unit.Default)
            .InvokeCommand(CaptureExteriorInspectionIssuesCommand)
            .DisposeWith(Disposal);
        
        CaptureInteriorInspectionIssuesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureInteriorInspectionIssuesCommand, NoCommandsIsExecuting, Exceptions);
        
        this.WhenAnyValue(vm => vm.AddInteriorIssueIndex)
            .Where(addInteriorIssueIndex => addInteriorIssueIndex >= 0)
            .Select(_ => Unit.Default)
            .InvokeCommand(CaptureInteriorInspectionIssuesCommand)
            .DisposeWith(Disposal);

        // Recomputed when any of the eight values changes. Checks run in a fixed order and stop at
        // the first failure, so later fields are not validated until earlier ones pass; only
        // mileage is taken from the lambda parameters.
        var isCarPickUpIsReadyObservable = this.WhenAnyValue(
                vm => vm.FuelLevel.Value,
                vm => vm.Mileage.Value,
                vm => vm.DashboardImagePath.Value,
                vm => vm.FrontImagePath.Value,
                vm => vm.BackImagePath.Value,
                vm => vm.LeftImagePath.Value,
                vm => vm.RightImagePath.Value,
                vm => vm.RoofImagePath.Value,
                (_,
                    mileage,
                    _,
                    _,
                    _,
                    _,
                    _,
                    _) =>
            {
                // Runs the validation command before Validate() so the field's state is refreshed
                // first.
                FuelLevelValidationCommand.TryExecuteCommand();

                if (!FuelLevel.Validate())
                {
                    return false;
                }
                
                MileageValidationCommand.TryExecuteCommand();

                // Mileage must also parse as an int after culture conversion: "12000" passes,
                // while "abc" or "99999999999", beyond int range, fails.
                if (!Mileage.Validate() || !int.TryParse(mileage?.ConvertToInvariantCulture(), out _))
                {
                    return false;
                }
                
                DashboardImageValidationCommand.TryExecuteCommand();

                if (!DashboardImagePath.Validate())
                {
                    return false;
                }
                
                FrontImageValidationCommand.TryExecuteCommand();

                if (!FrontImagePath.Validate())
                {
                    return false;
                }
                
                BackImageValidationCommand.TryExecuteCommand();

                if (!BackImagePath.Validate())
                {
                    return false;
                }
                
                LeftImageValidationCommand.TryExecuteCommand();

                if (!LeftImagePath.Validate())
                {
                    return false;
                }
                
                RightImageValidationCommand.TryExecuteCommand();

                if (!RightImagePath.Validate())
                {
                    return false;
                }
                
                RoofImageValidationCommand.TryExecuteCommand();

                if (!RoofImagePath.Validate())
                {
                    return false;
                }

                // Reached only when fuel, mileage and all six photo paths pass.
                return true;
            });

        // Item1 is IsClaimChosen, Item2 and Item5 the exterior and interior selections,
        // Item3/Item4 and Item6/Item7 their body and image readiness. Ready when no claim is
        // chosen, neither section is selected, or each selected section has valid bodies and
        // images; e.g. claim chosen, exterior selected, one image missing makes Item4 false, so
        // not ready.
        var isReadyObservable = ObservableEx
            .CombineLatest(
                this.WhenAnyValue(vm => vm.IsClaimChosen),
                this.WhenAnyValue(vm => vm.IsThereExteriorIssues),
                exteriorIssuesBodyReadyObservable,
                exteriorIssuesImageReadyObservable,
                this.WhenAnyValue(vm => vm.IsThereInteriorIssues),
                interiorIssuesBodyReadyObservable,
                interiorInspectionsImageReadyObservable)
            .Select(changed =>
                !changed.Item1 ||
                !(changed.Item2 || changed.Item5) ||
                ((!changed.Item2 || changed.Item3 && changed.Item4) &&
                    (!changed.Item5 || changed.Item6 && changed.Item7)));

        // ReactiveHelpers.CanExecuteCombiner merges the busy state, field readiness and issue
        // readiness into pick-up's can-execute stream.
        var canPickUpCarObservable = ObservableEx
            .CombineLatest(
                    NoCommandsIsExecuting,
                    isCarPickUpIsReadyObservable,
                    isReadyObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

        // Pick-up is the only command gated by the combined readiness stream; contact uses only
        // the busy state.
        PickUpCarCommand = ReactiveHelpers.CreateCommandFromTask(ExecutePickUpCarCommand, canPickUpCarObservable, Exceptions);
        ContactTripCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactTripCommand, NoCommandsIsExecuting, Exceptions);
        
        // The busy state follows NoCommandsIsExecuting.
        SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        // Receives the IsExecuting stream of all fourteen commands created above.
        RegisterNonParallelCommands(
            AddExteriorIssueCommand.IsExecuting,
            RemoveExteriorIssueCommand.IsExecuting,
            AddInteriorIssueCommand.IsExecuting,
            RemoveInteriorIssueCommand.IsExecuting,
            CaptureDashboardCommand.IsExecuting,
            CaptureFrontCommand.IsExecuting,
            CaptureBackCommand.IsExecuting,
            CaptureLeftCommand.IsExecuting,
            CaptureRightCommand.IsExecuting,
            CaptureRoofCommand.IsExecuting,
            CaptureExteriorInspectionIssuesCommand.IsExecuting,
            CaptureInteriorInspectionIssuesCommand.IsExecuting,
            PickUpCarCommand.IsExecuting,
            ContactTripCommand.IsExecuting);
    }

    /// <summary>
    /// Returns null when both inputs are null; a freshly taken file is read through its stream;
    /// otherwise the server Image is loaded at medium size.
    /// </summary>
    private static ImageSource ImageSourceProducer((MediaFile? mediaFile, Image? image) tuple)
    {
        return tuple.mediaFile is null && tuple.image is null
            ? null
            : tuple.mediaFile is not null
                ? ImageSource.FromStream(tuple.mediaFile.GetStream)
                : ImageManager.GetImageSource(tuple.image!, null, ImageSize.Medium);
    }

    /// <summary>
    /// E.g. an Image with empty ImageCode and Url "x" gives "x"; an Image with neither gives null
    /// even when a file exists; with no Image, the file's Path, or null.
    /// </summary>
    private static string ImageCodeExtractor((MediaFile? mediaFile, Image? image) tuple)
    {
        return tuple.image is not null
            ? string.IsNullOrWhiteSpace(tuple.image.ImageCode)
                ? string.IsNullOrWhiteSpace(tuple.image.Url)
                    ? null
                    : tuple.image.Url
                : tuple.image.ImageCode
            : tuple.mediaFile?.Path;
    }
    
    /// <summary>
    /// Description seeds both the editable body and Description, and the existing image's code
    /// seeds ImageSourcePath, so trip entries with a photo code pass image readiness. MediaFile
    /// starts null, meaning no new photo.
    /// </summary>
    private static InspectionIssues ConvertInspectionToIssue(TripInspectionsStartTrip? inspection, int index) =>
        new()
        {
            Index = index,
            BodyValidatableObject = new ValidatableObject<string>
            {
                Value = inspection.Description
            },
            Description = inspection.Description,
            ImageSource = ImageManager.GetImageSource(inspection.Image),
            ImageSourcePath = new ValidatableObject<string>
            {
                Value = inspection.Image?.ImageCode
            },
            MediaFile = null
        };
    
    /// <summary>
    /// Lazily numbers inspections 0, 1, 2 in enumeration order; the counter is local to each call,
    /// so exterior and interior each start at 0.
    /// </summary>
    private static IEnumerable<InspectionIssues> ConvertInspectionsToIssues(
        IEnumerable<TripInspectionsStartTrip>? inspections)
    {
        if (inspections is null)
        {
            yield break;
        }

        var index = 0;

        foreach (var inspection in inspections)
        {
            yield return ConvertInspectionToIssue(inspection, index);
            index++;
        }
    }

    /// <summary>
    /// The new key is one past the largest key, e.g. keys {0, 2} give 3 and an empty cache gives 0;
    /// taking the maximum rather than the count avoids reusing a surviving key after removals.
    /// </summary>
    private Task ExecuteAddExteriorIssueCommand()
    {
        var keys = _exteriorInspectionIssuesCache.Keys.ToArray();
        var lastIndex = keys.Length == 0 ? -1 : keys.Max();
        
        _exteriorInspectionIssuesCache.AddOrUpdate(
            ConvertInspectionToIssue(
                new TripInspectionsStartTrip {VehicleView = (int) VehicleView.Exterior}, 
                ++lastIndex));
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes the entry keyed by RemoveExteriorIssueIndex and flags it deleted, so code still
    /// holding the object skips it; an unknown key leaves the cache unchanged.
    /// </summary>
    private Task ExecuteRemoveExteriorIssueCommand()
    {
        var exteriorIssue = _exteriorInspectionIssuesCache.Lookup(RemoveExteriorIssueIndex);
        
        if (exteriorIssue.HasValue)
        {
            _exteriorInspectionIssuesCache.Remove(_keyGetter(exteriorIssue.Value));
            exteriorIssue.Value.MarkedAsDeleted = true;
        }

        // Only a freshly uploaded photo, reached through MediaFile.Image, has its blob deleted;
        // entries loaded from the trip have no MediaFile and keep their image.
        var imageCode = exteriorIssue.HasValue
            ? exteriorIssue.Value?.MediaFile?.Image?.ImageCode
            : null;
        if (!string.IsNullOrWhiteSpace(imageCode))
        {
            _blobService.DeleteBlobAsync(imageCode);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same numbering rule as the exterior add; here the maximum is taken over item Index, which
    /// equals the key.
    /// </summary>
    private Task ExecuteAddInteriorIssueCommand()
    {
        var keys = _interiorInspectionIssuesCache.Keys.ToArray();
        var lastIndex = keys.Length == 0 ? -1 : _interiorInspectionIssuesCache.Items.Max(i => i.Index);
        
        _interiorInspectionIssuesCache.AddOrUpdate(
            ConvertInspectionToIssue(
                new TripInspectionsStartTrip {VehicleView = (int) VehicleView.Interior}, 
                ++lastIndex));
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// Mirrors the exterior removal for the interior cache.
    /// </summary>
    private Task ExecuteRemoveInteriorIssueCommand()
    {
        var interiorIssue = _interiorInspectionIssuesCache.Lookup(RemoveInteriorIssueIndex);
        
        if (interiorIssue.HasValue)
        {
            _interiorInspectionIssuesCache.Remove(_keyGetter(interiorIssue.Value));
            interiorIssue.Value.MarkedAsDeleted = true;
        }

        var imageCode = interiorIssue.HasValue
            ? interiorIssue.Value?.MediaFile?.Image?.ImageCode
            : null;
        if (!string.IsNullOrWhiteSpace(imageCode))
        {
            _blobService.DeleteBlobAsync(imageCode);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// With no display image it goes straight to the camera through RetakeAction; otherwise it
    /// opens the preview page with retake and delete callbacks bound to this slot.
    /// </summary>
    private async Task ExecuteCaptureDashboardCommandCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = DashboardImage,
            Stream = OnDiskDashboardImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        // A cancelled or failed capture, with no MediaFile, returns null and leaves the slot
        // unchanged. Otherwise both sources are set, refreshing the derived image and path, and
        // the preview gets the new source.
        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Dashboard");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentDashboardImage = imageMediaFile.Image;
            OnDiskDashboardImage = imageMediaFile.MediaFile;
            imagePreview.Image = DashboardImage;

            return DashboardImage;
        };
                    
        // Deletes the server image when it has a code, then clears both sources, which empties the
        // path and fails dashboard validation until a new photo is taken.
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentDashboardImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentDashboardImage.ImageCode);
            }

            CurrentDashboardImage = null;
            OnDiskDashboardImage = null;
            imagePreview.Image = DashboardImage;
        };

        // A slot without a photo skips the preview page.
        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Same flow as the dashboard capture, for the front slot.
    /// </summary>
    private async Task ExecuteCaptureFrontCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = FrontImage,
            Stream = OnDiskFrontImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Front");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentFrontImage = imageMediaFile.Image;
            OnDiskFrontImage = imageMediaFile.MediaFile;
            imagePreview.Image = FrontImage;

            return FrontImage;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentFrontImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentFrontImage.ImageCode);
            }

            CurrentFrontImage = null;
            OnDiskFrontImage = null;
            imagePreview.Image = FrontImage;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Same flow as the dashboard capture, for the back slot.
    /// </summary>
    private async Task ExecuteCaptureBackCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = BackImage,
            Stream = OnDiskBackImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Back");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentBackImage = imageMediaFile.Image;
            OnDiskBackImage = imageMediaFile.MediaFile;
            imagePreview.Image = BackImage;

            return BackImage;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentBackImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentBackImage.ImageCode);
            }

            CurrentBackImage = null;
            OnDiskBackImage = null;
            imagePreview.Image = BackImage;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Same flow as the dashboard capture, for the left slot.
    /// </summary>
    private async Task ExecuteCaptureLeftCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = LeftImage,
            Stream = OnDiskLeftImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Left");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentLeftImage = imageMediaFile.Image;
            OnDiskLeftImage = imageMediaFile.MediaFile;
            imagePreview.Image = LeftImage;

            return LeftImage;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentLeftImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentLeftImage.ImageCode);
            }

            CurrentLeftImage = null;
            OnDiskLeftImage = null;
            imagePreview.Image = LeftImage;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Same flow as the dashboard capture, for the right slot.
    /// </summary>
    private async Task ExecuteCaptureRightCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = RightImage,
            Stream = OnDiskRightImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Right");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentRightImage = imageMediaFile.Image;
            OnDiskRightImage = imageMediaFile.MediaFile;
            imagePreview.Image = RightImage;

            return RightImage;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentRightImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentRightImage.ImageCode);
            }

            CurrentRightImage = null;
            OnDiskRightImage = null;
            imagePreview.Image = RightImage;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Same flow as the dashboard capture, for the roof slot.
    /// </summary>
    private async Task ExecuteCaptureRoofCommand()
    {
        var imagePreview = new ImagePreview
        {
            Image = RoofImage,
            Stream = OnDiskRoofImage,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile = await _mediaHelper.TakePhotoAsync("Roof");

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            CurrentRoofImage = imageMediaFile.Image;
            OnDiskRoofImage = imageMediaFile.MediaFile;
            imagePreview.Image = RoofImage;

            return RoofImage;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            if (!string.IsNullOrWhiteSpace(CurrentRoofImage?.ImageCode))
            {
                _mediaHelper.DeleteImageAsync(CurrentRoofImage.ImageCode);
            }

            CurrentRoofImage = null;
            OnDiskRoofImage = null;
            imagePreview.Image = RoofImage;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Captures or previews the photo of the exterior entry chosen by AddExteriorIssueIndex; each
    /// callback reads the index again, so a later change of index retargets them.
    /// </summary>
    private async Task ExecuteCaptureExteriorInspectionIssuesCommand()
    {
        // A negative index means no entry is chosen.
        if ((AddExteriorIssueIndex < 0))
        {
            return;
        }

        // Searches the bound list, so a deleted or unknown index yields no issue and the preview
        // starts empty.
        var issue = ExteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddExteriorIssueIndex);
        
        var imagePreview = new ImagePreview
        {
            Image = issue?.ImageSource,
            Stream = issue?.MediaFile?.MediaFile,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        // After a successful photo the entry gets a stream-based source, its ImageSourcePath
        // becomes the local file path so it passes image readiness, and MediaFile keeps the
        // capture for submission.
        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile =
                await _mediaHelper.TakePhotoAsync(nameof(ExteriorInspectionIssues));

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            var inspectionIssue =
                ExteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddExteriorIssueIndex);

            // If the entry is gone by the time the camera returns, the preview keeps its current
            // image.
            if (inspectionIssue is null)
            {
                return imagePreview.Image;
            }
            
            inspectionIssue.ImageSource = ImageSource.FromStream(imageMediaFile.MediaFile.GetStream);
            inspectionIssue.ImageSourcePath.Value = imageMediaFile.MediaFile?.Path;
            inspectionIssue.MediaFile = imageMediaFile;
            imagePreview.Image = inspectionIssue.ImageSource;

            return imagePreview.Image;
        };
                    
        // Deletes the uploaded image when there is one, then clears the entry's photo fields; the
        // emptied path fails image readiness for that entry.
        imagePreview.DeleteAction = () =>
        {
            var removedInspection =
                ExteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddExteriorIssueIndex);
            
            var imageCode = removedInspection?.MediaFile?.Image?.ImageCode;
            
            if (!string.IsNullOrWhiteSpace(imageCode))
            {
                _mediaHelper.DeleteImageAsync(imageCode);
            }

            if (removedInspection is not null)
            {
                removedInspection.ImageSource = null;
                removedInspection.MediaFile = null;
                removedInspection.ImageSourcePath.Value = null;
            }
            
            imagePreview.Image = null;
            imagePreview.Url = null;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Mirrors the exterior issue capture for the interior list.
    /// </summary>
    private async Task ExecuteCaptureInteriorInspectionIssuesCommand()
    {
        if ((AddInteriorIssueIndex < 0))
        {
            return;
        }

        var issue = InteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddInteriorIssueIndex);
        
        var imagePreview = new ImagePreview
        {
            Image = issue?.ImageSource,
            Stream = issue?.MediaFile?.MediaFile,
            EnableEdit = true,
            EnableDownload = true,
            CanDelete = true
        };

        imagePreview.RetakeAction = async () =>
        {
            var imageMediaFile =
                await _mediaHelper.TakePhotoAsync(nameof(InteriorInspectionIssues));

            if (imageMediaFile?.MediaFile is null)
            {
                return null;
            }

            var inspectionIssue =
                InteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddInteriorIssueIndex);

            if (inspectionIssue is null)
            {
                return imagePreview.Image;
            }
            
            inspectionIssue.ImageSource = ImageSource.FromStream(imageMediaFile.MediaFile.GetStream);
            inspectionIssue.ImageSourcePath.Value = imageMediaFile.MediaFile?.Path;
            inspectionIssue.MediaFile = imageMediaFile;
            imagePreview.Image = inspectionIssue.ImageSource;

            return imagePreview.Image;
        };
                    
        imagePreview.DeleteAction = () =>
        {
            var removedInspection =
                InteriorInspectionIssues?.FirstOrDefault(i => i.Index == AddInteriorIssueIndex);
            
            var imageCode = removedInspection?.MediaFile?.Image?.ImageCode;
            
            if (!string.IsNullOrWhiteSpace(imageCode))
            {
                _mediaHelper.DeleteImageAsync(imageCode);
            }

            if (removedInspection is not null)
            {
                removedInspection.ImageSource = null;
                removedInspection.MediaFile = null;
                removedInspection.ImageSourcePath.Value = null;
            }

            imagePreview.Image = null;
            imagePreview.Url = null;
        };

        if (imagePreview.Image is null)
        {
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource?>(null!));
        }
        else
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    {nameof(ImagePreview), imagePreview}
                });
        }
    }
    
    /// <summary>
    /// Builds the start-trip request from the current fields, submits it, records an analytics
    /// event and moves to the success page; an exception at any step skips the steps after it.
    /// </summary>
    private async Task ExecutePickUpCarCommand()
    {
        var driverStartTrip = new DriverStartTrip
        {
            TripCode = TripDetails.TripCode
        };

        // A null fuel level falls back to FullTank, and a null or non-int mileage becomes 0.
        driverStartTrip.FuelTankLevel =
            (int?) FuelLevel.Value ?? (int) FuelTankLevel.FullTank;
        driverStartTrip.Odometer =
            Mileage.Value is { } && int.TryParse(Mileage.Value.ConvertToInvariantCulture(), out var mileageValue)
                ? mileageValue
                : 0;
        // A slot sends its ImageCode only when its Image reports IsValid; a null or invalid Image
        // sends null.
        driverStartTrip.DashboardImageCode =
            CurrentDashboardImage?.IsValid == true
                ? CurrentDashboardImage.ImageCode
                : null;
        driverStartTrip.VehicleFrontImageCode =
            CurrentFrontImage?.IsValid == true
                ? CurrentFrontImage.ImageCode
                : null;
        driverStartTrip.VehicleBackImageCode =
            CurrentBackImage?.IsValid == true
                ? CurrentBackImage.ImageCode
                : null;
        driverStartTrip.VehicleLeftImageCode =
            CurrentLeftImage?.IsValid == true
                ? CurrentLeftImage.ImageCode
                : null;
        driverStartTrip.VehicleRightImageCode =
            CurrentRightImage?.IsValid == true
                ? CurrentRightImage.ImageCode
                : null;
        driverStartTrip.VehicleRoofImageCode =
            CurrentRoofImage?.IsValid == true
                ? CurrentRoofImage.ImageCode
                : null;
        driverStartTrip.AllAccessoriesAvailable = false;

        // Inspections are sent only when a claim is chosen, and per section only when it is
        // selected, skipping deleted entries; exterior entries come first. Each image code is the
        // uploaded capture's code when the entry has a new MediaFile, otherwise its path field as
        // seeded from the trip.
        driverStartTrip.TripInspections = (IsClaimChosen
            ? (IsThereExteriorIssues
                ? (ExteriorInspectionIssues ?? Enumerable.Empty<InspectionIssues>())
                    .Where(i => !i.MarkedAsDeleted)
                : Enumerable.Empty<InspectionIssues>())
            .Select(i => new TripInspections
            {
                VehicleView = (int) VehicleView.Exterior,
                Description = i.BodyValidatableObject.Value,
                ImageCode = i.MediaFile != null 
                    ? i.MediaFile.Image?.ImageCode 
                    : i.ImageSourcePath.Value
            })
            .Concat(
                (IsThereInteriorIssues
                    ? (InteriorInspectionIssues ?? Enumerable.Empty<InspectionIssues>())
                        .Where(i => !i.MarkedAsDeleted)
                    : Enumerable.Empty<InspectionIssues>())
                .Select(i => new TripInspections
                {
                    VehicleView = (int) VehicleView.Interior,
                    Description = i.BodyValidatableObject.Value,
                    ImageCode = i.MediaFile != null 
                        ? i.MediaFile.Image?.ImageCode 
                        : i.ImageSourcePath.Value
                })
            )
            : Enumerable.Empty<TripInspections>()).ToList();
        
        // Tracking and navigation follow only after this call completes.
        await _tripService.DriverStartTrip(driverStartTrip);

        var userSettings = await _userSettingsManager.GetSettings();
        var insuranceTier = TripDetails.VehicleSummary?.InsuranceTier;
        // Commission revenue for the event comes from the insurance tier, standard-insurance flag,
        // driver total and trip dates.
        var commissionRevenue = CalculationUtilities.CalculateCommission(
            insuranceTier, VehicleDetails.IsStandardInsurance, TripDetails.DriverTotalAmount,
            TripDetails.TripFrom, TripDetails.TripTo);

        // Properties are grouped by topic and flattened before tracking.
        _adjustEventTracker.Track(UserSessionHelper.GetSanitizedUserSettingsSegmentId(userSettings),
            "Pickup Inspection", new Segment.Model.Properties
            {
                {"Pick Submitted By", userSettings.GetUserDataProperties()},
                {"Trip", TripDetails.GetTripDetailsProperties()},
                {"Revenue", commissionRevenue}
            }.Flatten());
        
        // Both details objects are handed on to the success page.
        await NavigationService.NavigateAsync(
            "Trip_PickUpSuccessful",
            new NavigationParameters
            {
                {nameof(TripDetails), TripDetails},
                {nameof(VehicleDetails), VehicleDetails}
            });
    }
    
    /// <summary>
    /// Opens the phone dialer with the contact number from configuration.
    /// </summary>
    private async Task ExecuteContactTripCommand()
        => await Launcher.OpenAsync(new Uri($"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}"));

    /// <summary>
    /// Trip details come from the parameters in order: a ready object, else a fetch by TripCode,
    /// else null. Vehicle details come from their own parameter or, failing that, from the vehicle
    /// code in the trip details stream.
    /// </summary>
    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        var tripDetailsObservable = parameters.TryGetValue(nameof(TripDetails), out DriverTripDetails? tripDetails)
            ? Observable.Return(tripDetails)
            : parameters.TryGetValue(nameof(DriverTripDetails.TripCode), out string? tripCode)
                ? CreateTripDetailsObservable(tripCode)
                : Observable.Return((DriverTripDetails?) null);

        // Assigning TripDetails on the main thread runs the constructor's seeding subscription.
        tripDetailsObservable
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(tripDetails =>
            {
                TripDetails = tripDetails;
            });

        // Without a vehicle details parameter, the trip details stream is subscribed again and
        // each vehicle code is mapped to a details lookup.
        var vehicleDetailsObservable = parameters.TryGetValue(nameof(VehicleDetails),
            out BrowseVehicleDetails? vehicleDetails)
            ? Observable.Return(vehicleDetails)
            : tripDetailsObservable
                .Select(tripDetails => tripDetails?.VehicleSummary?.Code)
                .SelectMany(vehicleCode => CreateVehicleDetailsObservable(vehicleCode));

        vehicleDetailsObservable
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(vehicleDetails =>
            {
                // Read later by PickUpCarCommand for the commission calculation.
                VehicleDetails = vehicleDetails;
            });
    }
}
