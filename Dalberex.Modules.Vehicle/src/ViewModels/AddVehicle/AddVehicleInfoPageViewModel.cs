/*
 * Drives the vehicle details step of adding or editing a vehicle: make, model, year, engine cc,
 * odometer range and transmission. On a new navigation OnNavigation reads the page mode, loads the
 * lookup lists in parallel, then restores the selections from the AddVehicle draft in order,
 * because the models depend on the make and the years depend on the model. Each Selected* object
 * copies its name into a ValidatableObject string, which the validation commands check and the
 * submit command observes. Submitting writes the choices into the draft, creates a base vehicle
 * when the draft has no code yet, stores the draft in the StateManager singleton and runs the
 * expected-revenue command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Models;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using EnumsNET;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using OdometerRange = Dalberex.Modules.Vehicle.Models.Specs.OdometerRange;
using Specs = Dalberex.Modules.Vehicle.Models.Specs.Vehicle.Specs;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    using AddVehicle = Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle;

    public sealed class AddVehicleInfoPageViewModel : PageViewModel
    {
        /// <summary>
        /// -1 means no transmission is chosen: the setter then clears the transmission name, and
        /// CanExecuteOpenAddVehicleImages requires an index above -1.
        /// </summary>
        private int _selectedTransmissionTypeIndex = -1;
        private readonly ILookups _lookups;
        private ValidatableObject<string> _selectedModelName = new ValidatableObject<string>();
        private ObservableCollection<BaseMake> _makes;
        private ValidatableObject<string> _selectedMakeName = new ValidatableObject<string>();
        private List<BaseModel> _models;
        private ObservableCollection<BaseLookup> _years;
        private ValidatableObject<string> _selectedYearValue = new ValidatableObject<string>();
        private ValidatableObject<string> _selectedRangeValue = new ValidatableObject<string>();
        private ObservableCollection<OdometerRange> _ranges;
        private ObservableCollection<BaseLookup> _transmissionTypes;
        private ValidatableObject<string> _selectedTransmissionName = new ValidatableObject<string>();
        private BaseMake _selectedMake;
        private BaseModel _selectedModel;
        private BaseLookup _selectedYear;
        private OdometerRange _selectedRange;
        private ValidatableObject<string> _cc = new ValidatableObject<string>();
        internal readonly IVehicleService VehicleService;
        public string CountrySubdivision { get; set; }
        public string MunicipalitySubdivision { get; set; }

        private bool _updateGpsRequired;
        private bool _carNotListed;
        private AddVehicle _addVehicle;
        private AddVehicleInfoPageMode _formMode;
        private ICommand _openAddVehicleImagesCommand;

        public AddVehicleInfoPageMode FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode, value);
        }

        public bool UpdateGpsRequired
        {
            get => _updateGpsRequired;
            set => SetProperty(ref _updateGpsRequired, value);
        }

        public bool CarNotListed
        {
            get => _carNotListed;
            set => SetProperty(ref _carNotListed, value);
        }

        /// <summary>
        /// The full year list from the lookups, kept so Years can be filtered again for each model.
        /// It is null until LoadData runs, and the attributes allow reading null but forbid
        /// assigning it.
        /// </summary>
        [MaybeNull]
        [DisallowNull]
        internal List<BaseLookup> AllYears;

        /// <summary>
        /// True while InitializeDataForEdit sets the stored make, so the make command that the
        /// picker raises does not clear the model and year restored after it when its own models
        /// request answers last.
        /// </summary>
        internal bool IsRestoringMake;

        /// <summary>
        /// Set only in the two location-update modes, from the "Vehicle" or "Vehicles" navigation
        /// parameter.
        /// </summary>
        public IEnumerable<AddVehicle> GpsVehicles { get; private set; }

        public ValidatableObject<string> SelectedTransmissionName
        {
            get => _selectedTransmissionName;
            set => SetProperty(ref _selectedTransmissionName, value);
        }
        public ValidatableObject<string> SelectedMakeName
        {
            get => _selectedMakeName;
            set => SetProperty(ref _selectedMakeName, value);
        }

        public ValidatableObject<string> SelectedModelName
        {
            get => _selectedModelName;
            set => SetProperty(ref _selectedModelName, value);
        }

        public ValidatableObject<string> SelectedYearValue
        {
            get => _selectedYearValue;
            set => SetProperty(ref _selectedYearValue, value);
        }

        public ValidatableObject<string> SelectedRangeValue
        {
            get => _selectedRangeValue;
            set => SetProperty(ref _selectedRangeValue, value);
        }

        public ObservableCollection<BaseMake> Makes
        {
            get => _makes;
            set => SetProperty(ref _makes, value);
        }

        public List<BaseModel> Models
        {
            get => _models;
            set => SetProperty(ref _models, value);
        }

        public ObservableCollection<BaseLookup> Years
        {
            get => _years;
            set => SetProperty(ref _years, value);
        }

        public ValidatableObject<string> Cc
        {
            get => _cc;
            set => SetProperty(ref _cc, value);
        }

        public ObservableCollection<OdometerRange> Ranges
        {
            get => _ranges;
            set => SetProperty(ref _ranges, value);
        }

        public ObservableCollection<BaseLookup> TransmissionTypes
        {
            get => _transmissionTypes;
            set => SetProperty(ref _transmissionTypes, value);
        }

        public BaseMake SelectedMake
        {
            get => _selectedMake;
            // Mirrors the chosen make's name into SelectedMakeName, which the required-field
            // validation reads; a null make sets the name to null, so validation fails.
            set => SetProperty(ref _selectedMake, value, () => SelectedMakeName.Value = value?.Name);
        }

        public BaseModel SelectedModel
        {
            get => _selectedModel;
            set => SetProperty(ref _selectedModel, value, () => SelectedModelName.Value = value?.Name);
        }

        public BaseLookup SelectedYear
        {
            get => _selectedYear;
            set => SetProperty(ref _selectedYear, value, () => SelectedYearValue.Value = value?.Name);
        }

        public OdometerRange SelectedRange
        {
            get => _selectedRange;
            set => SetProperty(ref _selectedRange, value, () => SelectedRangeValue.Value = value?.Name);
        }

        public int SelectedTransmissionTypeIndex
        {
            get => _selectedTransmissionTypeIndex;
            // Turns the index into the name of the matching TransmissionType member, so the
            // required check passes only once a real index is set; -1 gives an empty string.
            set => SetProperty(ref _selectedTransmissionTypeIndex, value,
                () => SelectedTransmissionName.Value =
                    value > -1 ? ((TransmissionType) value).AsString(EnumFormat.Name) : string.Empty);
        }

        public AddVehicle AddVehicle
        {
            get => _addVehicle;
            set => SetProperty(ref _addVehicle, value);
        }

        public bool IsPageSubmitted { get; set; }
        /// <summary>
        /// These expression-bodied commands build a new instance on every read, so a binding that
        /// reads one twice gets two separate commands.
        /// </summary>
        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();
        /// <summary>
        /// Cc must lie within 500 to 10000 to pass, with the error labelled by AppResource.cc.
        /// </summary>
        public DelegateCommand ValidateCcCommand => new OutOfRangeValidationCommand<string>(
            Cc, AppResource.cc, true, 500, 10000);
        public DelegateCommand ValidateMakeCommand => new RequiredValidationCommand<string>(
                SelectedMakeName, AppResource.make);
        public DelegateCommand ValidateModelCommand => new RequiredValidationCommand<string>(
            SelectedModelName, AppResource.model);
        public DelegateCommand ValidateYearCommand => new RequiredValidationCommand<string>(
            SelectedYearValue, AppResource.year);
        public DelegateCommand ValidateRangeCommand => new RequiredValidationCommand<string>(
            SelectedRangeValue, AppResource.range);
        public DelegateCommand ValidateTransmissionCommand => new RequiredValidationCommand<string>(
            SelectedTransmissionName, AppResource.transmission);
        /// <summary>
        /// Each read creates a new handler around this view model and returns its subscribed
        /// command, so the handler can reach the view model's members.
        /// </summary>
        public DelegateCommand SelectedMakeCommand => new SelectedMakeCommandHandler(this).Subscribe();
        public DelegateCommand SelectedModelCommand => new SelectedModelCommandHandler(this).Subscribe();

        /// <summary>
        /// Built once and cached by ??=, so the ObservesProperty links stay on a single instance.
        /// Prism asks CanExecuteOpenAddVehicleImages again whenever any of the six observed Value
        /// properties changes, which enables or disables the button as the form fills in.
        /// </summary>
        public ICommand OpenAddVehicleImagesCommand =>
            _openAddVehicleImagesCommand ??= new DelegateCommand(ExecuteOpenAddVehicleImages,
                    CanExecuteOpenAddVehicleImages)
                .ObservesProperty(() => Cc.Value)
                .ObservesProperty(() => SelectedMakeName.Value)
                .ObservesProperty(() => SelectedModelName.Value)
                .ObservesProperty(() => SelectedRangeValue.Value)
                .ObservesProperty(() => SelectedYearValue.Value)
                .ObservesProperty(() => SelectedTransmissionName.Value);

        public DelegateCommand UpdateVehicleInfoCommand => new EditVehicleInfoCommandHandler(this).Subscribe();

        public DelegateCommand OpenExpectedRevenueCommand => new OpenExpectedRevenueCommandHandler(this).Subscribe();

        public AddVehicleInfoPageViewModel(IVehicleService vehicleService, INavigationService navigationService, IPageDialogService pageDialogService,
            ILookups lookups)
            : base(navigationService, pageDialogService)
        {
            _lookups = lookups;
            VehicleService = vehicleService;
            // Starts from the draft saved in the StateManager under "AddVehicle", or a new empty
            // draft if nothing of that type is stored there. TrySetAddVehicle may replace it later
            // in Edit mode.
            AddVehicle = Singleton<StateManager>.Instance.GetItem("AddVehicle") is AddVehicle addVehicle ? addVehicle : new AddVehicle();
        }

        /// <summary>
        /// Runs as async void from the command, so the caller does not await it, and an exception
        /// from the service call is not returned to the command. The parsing and the non-null
        /// SelectedMake and SelectedRange rely on CanExecuteOpenAddVehicleImages having passed.
        /// SelectedModel may be null when CarNotListed is set, so ModelCode falls back to its
        /// default.
        /// </summary>
        private async void ExecuteOpenAddVehicleImages()
        {
            IsBusy = true;
            AddVehicle.Cc = int.Parse(Cc.Value);
            AddVehicle.MakeCode = SelectedMake.MakeCode;
            AddVehicle.ModelCode = SelectedModel?.ModelCode ?? default;
            AddVehicle.ManufactureYear = int.Parse(SelectedYear.Name);
            AddVehicle.OdometerRangeCode = SelectedRange.OdometerRangeCode;
            AddVehicle.TransmissionType = SelectedTransmissionTypeIndex;
            // A base vehicle is created only while the draft has no VehicleCode. After one success
            // the code stays in the draft, so returning and submitting again reuses it.
            if (string.IsNullOrEmpty(AddVehicle.VehicleCode))
            {
                BaseVehicle baseVehicle = new BaseVehicle()
                {
                    Cc = AddVehicle.Cc,
                    MakeCode = AddVehicle.MakeCode,
                    ModelCode = AddVehicle.ModelCode,
                    ManufactureYear = AddVehicle.ManufactureYear,
                    OdometerRangeCode = AddVehicle.OdometerRangeCode,
                    TransmissionType = AddVehicle.TransmissionType
                };

                var vehicleBaseResponse = await VehicleService.AddBaseVehicle(baseVehicle);

                // A null response, a non-zero SuccessCode or empty Data ends the step here with
                // the busy flag cleared. The draft is not saved and no navigation happens.
                if (vehicleBaseResponse == null || vehicleBaseResponse.SuccessCode != 0 ||
                    string.IsNullOrEmpty(vehicleBaseResponse.Data))
                {
                    IsBusy = false;
                    return;
                }

                AddVehicle.VehicleCode = vehicleBaseResponse.Data;
            }

            // Saved before navigating so the expected-revenue and photo steps and a later return to
            // this page see the same draft and the CarNotListed flag.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", AddVehicle);
            Singleton<StateManager>.Instance.SetItem("CARNOTLISTED", CarNotListed);
            // Runs a freshly built expected-revenue command. The draft and flag must be stored
            // first, because they are written just above.
            OpenExpectedRevenueCommand.Execute();
            IsBusy = false;
            // Set only after a successful submit; the early return above leaves it unchanged.
            IsPageSubmitted = true;
        }

        /// <summary>
        /// Each field is checked in its own statement, so every field validates even when an
        /// earlier one fails. Within a statement, &amp;&amp; skips Validate when the object or
        /// index check fails first.
        /// </summary>
        private bool CanExecuteOpenAddVehicleImages()
        {
            var ccValidated = Cc.Validate();
            var makeValidated = SelectedMake != null && SelectedMakeName.Validate();
            // The model name is validated every time, but the field passes anyway when
            // CarNotListed is set.
            var modelValidated = SelectedModelName.Validate() || CarNotListed;
            var rangeValidated = SelectedRange != null && SelectedRangeValue.Validate();
            var yearValidated = SelectedYearValue.Validate();
            var transmissionValidated = SelectedTransmissionTypeIndex > -1 && SelectedTransmissionName.Validate();

            return ccValidated && makeValidated && modelValidated && rangeValidated && yearValidated && transmissionValidated;
        }

        /// <summary>
        /// Fills the lookup lists the pickers show. Years is not set here; it stays empty until a
        /// model is restored, and the restore then filters AllYears for that model.
        /// </summary>
        private async Task LoadData()
        {
            ShowLoading();

            // All three requests start before any await, so they run at the same time.
            Task<BaseResponse<Specs>> vehicleSpecsTask = VehicleService.GetVehicleSpecs();
            Task<BaseResponse<List<BaseMake>>> vehicleMakesTask =
                _lookups.GetVehicleMakes(false);
            Task<BaseResponse<List<string>>> vehicleYearsTask = _lookups.GetVehicleYears();

            await Task.WhenAll(vehicleSpecsTask, vehicleMakesTask, vehicleYearsTask);

            // These awaits only unwrap results from tasks that have already finished. The Data
            // values below are used without null checks.
            var vehicleSpecsResponse = await vehicleSpecsTask;
            var vehicleMakesResponse = await vehicleMakesTask;
            var vehicleYearsResponse = await vehicleYearsTask;

            Makes = new ObservableCollection<BaseMake>(vehicleMakesResponse.Data);
            Ranges = new ObservableCollection<OdometerRange>();

            foreach (var range in vehicleSpecsResponse.Data.OdometerRanges)
                Ranges.Add(new OdometerRange(range));

            AllYears = new List<BaseLookup>();
            foreach (var year in vehicleYearsResponse.Data)
                AllYears.Add(new BaseLookup(year, year));

            // The list holds two entries in this order: automatic, then manual. If a picker binds
            // its index to SelectedTransmissionTypeIndex, this order has to match the
            // TransmissionType values, because the index is cast to that enum.
            TransmissionTypes = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(AppResource.automatic, TransmissionType.Automatic.AsString(EnumFormat.Name)),
                new BaseLookup(AppResource.manual, TransmissionType.Manual.AsString(EnumFormat.Name)),
            };

            HideLoading();
        }

        /// <summary>
        /// Restores the draft's choices into the pickers. Each step depends on the one before: a
        /// make not found in Makes leaves Models unset, which leaves Years unset, so the year is
        /// not selected either.
        /// </summary>
        private async Task InitializeDataForEdit()
        {
            ShowLoading();

            if (Makes != null)
            {
                IsRestoringMake = true;
                SelectedMake = Makes.FirstOrDefault(make => make.MakeCode == AddVehicle.MakeCode);
                IsRestoringMake = false;

                if (SelectedMake != null)
                {
                    var vehiclesModelsResponse = await VehicleService.GetVehicleModels(SelectedMake.MakeCode);
                    // The response can hold entries for several makes; the one matching the
                    // selected make supplies the models.
                    Models = vehiclesModelsResponse.Data.FirstOrDefault(m => m.MakeCode == SelectedMake.MakeCode).Models;
                }
            }

            if (Models != null)
            {
                // No matching ModelCode, as in a new draft or a car that is not listed, leaves the
                // model null and skips the year filtering.
                SelectedModel = Models.FirstOrDefault(c => c.ModelCode == AddVehicle.ModelCode);

                if (SelectedModel != null)
                {
                    // Years keep only those within the model's
                    // EligibleFromYear..ManufactureToYear; a missing lower bound counts as 0
                    // and a missing upper bound as no limit. E.g. 2015..2020 keeps 2015 to
                    // 2020 inclusive.
                    Years = new ObservableCollection<BaseLookup>(this.AllYears.Where(year =>
                    {
                        var currentYear = int.Parse(year.Name);
                        var fromYear = SelectedModel.EligibleFromYear.GetValueOrDefault(0);
                        var toYear = SelectedModel.ManufactureToYear.GetValueOrDefault(int.MaxValue);
                        return currentYear >= fromYear && currentYear <= toYear;
                    }));
                }
            }

            if (Years != null)
            {
                // Years are matched as strings, so a ManufactureYear of 0 matches no entry and the
                // year stays unselected.
                SelectedYear = Years.FirstOrDefault(year => year.Name == AddVehicle.ManufactureYear.ToString());
            }

            // A Cc of 0 or less counts as not entered and leaves the field empty.
            if (AddVehicle.Cc > 0)
            {
                Cc.Value = AddVehicle.Cc.ToString();
            }

            // An OdometerRangeCode not found among the ranges leaves SelectedRange null.
            if (Ranges != null)
            {
                SelectedRange = Ranges.FirstOrDefault(odometerRange =>
                    odometerRange.OdometerRangeCode == AddVehicle.OdometerRangeCode);
            }

            // The stored integer becomes the picker index directly, and its setter fills the
            // transmission name for validation.
            SelectedTransmissionTypeIndex = AddVehicle.TransmissionType;

            HideLoading();
        }

        /// <summary>
        /// A missing "AddVehicleInfoPageMode" parameter means None. A value of another type makes
        /// the cast throw.
        /// </summary>
        private void TrySetFormMode(IParameters parameters)
        {
            if (!parameters.ContainsKey("AddVehicleInfoPageMode"))
            {
                FormMode = AddVehicleInfoPageMode.None;
                return;
            }

            FormMode = (AddVehicleInfoPageMode)parameters["AddVehicleInfoPageMode"];
        }

        /// <summary>
        /// The draft is taken from the first source found: an "AddVehicle" parameter, then a
        /// "Vehicle" parameter converted from MyVehicle, then the StateManager draft. If none of
        /// these gives one, a new empty draft is used.
        /// </summary>
        private void TrySetAddVehicle(IParameters parameters)
        {
            if (!parameters.TryGetValue("AddVehicle", out AddVehicle addVehicle))
            {
                if (parameters.TryGetValue("Vehicle", out MyVehicle myVehicle))
                {
                    addVehicle = new AddVehicle(myVehicle);
                }
                else
                {
                    addVehicle = Singleton<StateManager>.Instance.GetItem("AddVehicle") as AddVehicle;
                }
            }

            addVehicle ??= new AddVehicle();

            AddVehicle = addVehicle;
        }

        /// <summary>
        /// Work happens only on a New navigation. Coming back to the page keeps its lists and
        /// selections as they were.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            if (mode == NavigationMode.New)
            {
                ShowLoading();

                TrySetFormMode(parameters);
                switch (FormMode)
                {
                    // New mode restores from the draft the constructor read from the StateManager,
                    // so a draft already in progress is shown again.
                    case AddVehicleInfoPageMode.New:
                        await LoadData();
                        await InitializeDataForEdit();
                        break;
                    // The draft is replaced after LoadData and before the restore, so the restore
                    // uses the vehicle passed in.
                    case AddVehicleInfoPageMode.Edit:
                        await LoadData();
                        TrySetAddVehicle(parameters);
                        await InitializeDataForEdit();
                        break;
                    // Location modes load no lookups. They require the "Vehicle" or "Vehicles"
                    // parameter; the casts throw if it is missing or of another type.
                    case AddVehicleInfoPageMode.UpdateSingleVehicleLocation:
                        UpdateGpsRequired = true;
                        GpsVehicles = new[] { (AddVehicle)parameters["Vehicle"] };
                        break;
                    case AddVehicleInfoPageMode.UpdateMultipleVehicleLocations:
                        UpdateGpsRequired = true;
                        GpsVehicles = (IEnumerable<AddVehicle>)parameters["Vehicles"];
                        break;
                    case AddVehicleInfoPageMode.None:
                        break;
                    // Any enum value not handled above throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                HideLoading();
            }
            else
            {
                ShowLoading();
                HideLoading();
            }
        }
    }
}
