/*
 * Drives the vehicle-specification step of a Prism page: description, features, accessories and
 * smoking choice, for both adding and editing a vehicle. On a new navigation it reads the page
 * mode, picks the AddVehicle model from the parameters, from the StateManager singleton or a fresh
 * instance, then loads the spec catalogue from IVehicleService. It turns the model's saved items
 * into bool lists that line up by index with Features and Accessories. The UI edits those lists
 * and validatable fields, and UpdateField copies them back onto AddVehicle. Destroy copies back
 * all four fields, and the step commands come from handler classes that receive this view model.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;

using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleSpecsPageViewModel : PageViewModel
    {
        /// <summary>
        /// Internal, so other types in this assembly can reach the service through the view model.
        /// </summary>
        internal readonly IVehicleService VehicleService;
        /// <summary>
        /// Holds an AddVehicleSpecsPageMode value stored as an int, and the switches cast it back
        /// to the enum. Any value outside None, New and Edit makes TrySetAddVehicle and
        /// OnNavigation throw ArgumentOutOfRangeException.
        /// </summary>
        private int _formMode;
        private Models.AddVehicle.AddVehicle _addVehicle;

        public int FormMode
        {
            get => _formMode;
            set
            {
                SetProperty(ref _formMode, value);
            }
        }

        /// <summary>
        /// The model that UpdateField writes into. It is replaced on each new navigation by
        /// TrySetAddVehicle.
        /// </summary>
        public Models.AddVehicle.AddVehicle AddVehicle
        {
            get => _addVehicle;
            set
            {
                SetProperty(ref _addVehicle, value);
            }
        }

        #region Attributes

        private ValidatableObject<string> _description = new ValidatableObject<string>();
        public ValidatableObject<string> Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<Models.Specs.Features.Feature>
            _features;
        public System.Collections.ObjectModel.ObservableCollection<Models.Specs.Features.Feature>
            Features
        {
            get => _features;
            set => SetProperty(ref _features, value);
        }

        /// <summary>
        /// Parallel to Features: entry i is true when Features[i] is selected.
        /// InitializeDataForEdit rebuilds it to exactly Features.Count entries, and UpdateField
        /// relies on that index alignment.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<bool>
            _selectedFeatures = new System.Collections.ObjectModel.ObservableCollection<bool>();
        public System.Collections.ObjectModel.ObservableCollection<bool>
            SelectedFeatures
        {
            get => _selectedFeatures;
            set => SetProperty(ref _selectedFeatures, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<Models.Specs.Accessories.BaseAccessory>
            _accessories;
        public System.Collections.ObjectModel.ObservableCollection<Models.Specs.Accessories.BaseAccessory>
            Accessories
        {
            get => _accessories;
            set => SetProperty(ref _accessories, value);
        }

        /// <summary>
        /// Parallel to Accessories in the same way SelectedFeatures is parallel to Features.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<bool>
            _selectedAccessories = new System.Collections.ObjectModel.ObservableCollection<bool>();
        public System.Collections.ObjectModel.ObservableCollection<bool>
            SelectedAccessories
        {
            get => _selectedAccessories;
            set => SetProperty(ref _selectedAccessories, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<BaseLookup>
            _smokingOptions;
        public System.Collections.ObjectModel.ObservableCollection<BaseLookup> SmokingOptions
        {
            get => _smokingOptions;
            set => SetProperty(ref _smokingOptions, value);
        }

        /// <summary>
        /// -1 means no option is chosen. The setter callback then clears SelectedSmokingAllowed, so
        /// the required-value validation has an empty string to check.
        /// </summary>
        private int _smokingOptionIndex = -1;
        public int SmokingOptionIndex
        {
            get => _smokingOptionIndex;
            set => SetProperty(ref _smokingOptionIndex, value, () =>
            {
                // The index is cast straight to SmokingAllowed, so the order of SmokingOptions
                // built in LoadData (non-smoking at 0, smoking at 1) must match the enum's numeric
                // values. For example, index 1 becomes SmokingAllowed value 1, and its Description
                // text becomes the validated value.
                SelectedSmokingAllowed.Value = value > -1 ? ((SmokingAllowed)value).AsString(EnumFormat.Description)
                    : string.Empty;
            });
        }

        private ValidatableObject<string> _selectedSmokingAllowed = new ValidatableObject<string>();
        public ValidatableObject<string> SelectedSmokingAllowed
        {
            get => _selectedSmokingAllowed;
            set => SetProperty(ref _selectedSmokingAllowed, value);
        }

        #endregion

        public AddVehicleSpecsPageViewModel(
            IVehicleService vehicleService,
            INavigationService navigationService, IPageDialogService pageDialogService)
            : base( navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            // Created once here, unlike the other commands, which are rebuilt on every property
            // read.
            FinishLaterCommand = new DelegateCommand(async () =>
            {
                await FinshLater();
            });

        }
          public bool IsPageSubmitted { get; set; } = false;

        #region Commands

        public DelegateCommand GoBack
        {
            get
            {
                // A new handler and command are created on each access of the property.
                NavigationCommandHandler navHandler = new NavigationCommandHandler(NavigationService);
                return  navHandler.GoBack();
            }
        }

        public DelegateCommand ValidateDescriptionCommand
        {
            get
            {
                // Validates the Description field with the description label and its validation
                // message from the resources.
                return new TextValidationCommand<string>(Description, true, AppResource.description, AppResource.descriptionValidationMessage);
            }
        }

        public DelegateCommand ValidateSmokingAllowedCommand
        {
            get
            {
                return new RequiredValidationCommand<string>(SelectedSmokingAllowed, AppResource.smokingRequired);
            }
        }

        public DelegateCommand OpenNextStepCommand
        {
            get
            {
                // The handler receives this view model itself, so the next-step command works from
                // this instance's current state.
                OpenAddVehicleSpecsNextStepCommandHandler commandHandler = new OpenAddVehicleSpecsNextStepCommandHandler(this);
                return commandHandler.Subscribe();
            }
        }

        public DelegateCommand UpdateVehicleSpecsCommand
        {
            get
            {
                EditVehicleSpecsCommandHandler commandHandler = new EditVehicleSpecsCommandHandler(this);
                return commandHandler.Subscribe();
            }
        }

        public DelegateCommand FinishLaterCommand { get; }
        #endregion


        private async Task FinshLater()
        {
            // The leading slash makes Prism navigate absolutely, replacing the navigation stack
            // with a NavigationPage that hosts the car-owner home page.
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }

        #region Methods

        /// <summary>
        /// The key string checked here is the same text that nameof produces on the next line. If
        /// the parameter is missing, the page falls back to None.
        /// </summary>
        private void TrySetFormMode(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("AddVehicleSpecsPageMode"))
            {
                FormMode = (int)(AddVehicleSpecsPageMode)parameters[nameof(AddVehicleSpecsPageMode)];
            }
            else
            {
                FormMode = (int)AddVehicleSpecsPageMode.None;
            }
        }

        private void TrySetAddVehicle(INavigationParameters parameters)
        {
            switch ((AddVehicleSpecsPageMode)FormMode)
            {
                case AddVehicleSpecsPageMode.None:
                    // None mode only gets an empty model; OnNavigation loads no catalogue in this
                    // mode.
                    AddVehicle = new Models.AddVehicle.AddVehicle();
                    break;
                case AddVehicleSpecsPageMode.New:
                    if (parameters.ContainsKey("Vehicle"))
                    {
                        AddVehicle = (Models.AddVehicle.AddVehicle)parameters[nameof(Vehicle)];
                    }
                    else
                    {
                        // Without a "Vehicle" parameter, the draft kept by the StateManager under
                        // "AddVehicle" is reused. If there is none, or it is not an AddVehicle, a
                        // new model is created.
                        AddVehicle = Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle ?? new Models.AddVehicle.AddVehicle();
                    }
                    break;
                case AddVehicleSpecsPageMode.Edit:
                    // Edit mode expects a MyVehicle rather than an AddVehicle. It falls back to
                    // the StateManager's "MyVehicle" item or an empty MyVehicle, and then wraps
                    // the result in a new AddVehicle.
                    if (!parameters.TryGetValue("Vehicle", out MyVehicle specsEditVehicle))
                    {
                        specsEditVehicle = Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("MyVehicle")
                            as MyVehicle ?? new MyVehicle();
                    }

                    AddVehicle = new Models.AddVehicle.AddVehicle(specsEditVehicle);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async Task LoadData()
        {
            ShowLoading();
            // The catalogue must be loaded before InitializeDataForEdit, because the selection
            // lists are sized and ordered from Features and Accessories.
            var response = await VehicleService.GetVehicleSpecs();
            Accessories = response.Data.Accessories.ToObservableCollection<Models.Specs.Accessories.BaseAccessory>();
            // Features arrive grouped, so the groups are flattened into one list and null entries
            // are dropped. The resulting order is what the SelectedFeatures indexes refer to.
            Features = response.Data.FeatureGroups.SelectMany(featureGroup =>
                featureGroup.Features).Where(feature =>
                feature != null).ToObservableCollection<Models.Specs.Features.Feature>();
            // The order of this list matters: position 0 is non-smoking and position 1 is smoking,
            // which is what SmokingOptionIndex and UpdateField assume.
            SmokingOptions = new System.Collections.ObjectModel.ObservableCollection<BaseLookup>()
            {
                new BaseLookup(AppResource.nonSmoking, SmokingAllowed.NoSmoking.AsString(EnumFormat.Description)),
                new BaseLookup(AppResource.isSmoking, SmokingAllowed.Smoking.AsString(EnumFormat.Description))
            };
            HideLoading();
        }

        private Task InitializeDataForEdit()
        {
            ShowLoading();
            Description.Value = AddVehicle.Description;
            if (AddVehicle.Features?.Count > 0)
            {
                // Each catalogue feature is marked true when the model holds a non-null feature
                // whose Code matches its FeatureCode exactly, with an ordinal, case-sensitive
                // comparison. For example, catalogue codes [A,B,C] and saved codes [C] give
                // [false,false,true].
                SelectedFeatures = Features.Select(feature => AddVehicle.Features.FirstOrDefault(selectedFeature => selectedFeature != null && string.Equals(feature.FeatureCode, selectedFeature.Code, StringComparison.Ordinal)) != null)
                                       .ToObservableCollection();
            }
            else
            {
                // With no saved features, every flag starts false, and there is still one flag per
                // catalogue entry.
                SelectedFeatures = System.Linq.Enumerable.Repeat(false, Features.Count).ToObservableCollection();
            }

            if (AddVehicle.Accessories?.Count > 0)
            {
                // Same matching as for features, comparing AccessoryCode with each saved
                // accessory's Code.
                SelectedAccessories = Accessories.Select(accessory => AddVehicle.Accessories.FirstOrDefault(selectedAccessory => selectedAccessory != null && string.Equals(accessory.AccessoryCode, selectedAccessory.Code, StringComparison.Ordinal)) != null)
                                           .ToObservableCollection();
            }
            else
            {
                SelectedAccessories = System.Linq.Enumerable.Repeat(false, Accessories.Count).ToObservableCollection();
            }

            // This always picks an option (0 or 1), so after initialization the index is never -1,
            // and the setter fills SelectedSmokingAllowed.
            SmokingOptionIndex = AddVehicle.IsSmokingAllowed ? 1 : 0;
            HideLoading();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes one UI field back onto AddVehicle. An unknown field value throws.
        /// </summary>
        internal void UpdateField(AddVehicleSpecsFields changedField)
        {
            switch (changedField)
            {
                case AddVehicleSpecsFields.Description:
                    AddVehicle.Description = Description.Value;
                    break;
                case AddVehicleSpecsFields.Features:
                    // Each flag is paired with its index, only the true ones are kept, and each
                    // index is mapped back to its catalogue code. For example, [false,true,true]
                    // yields Features[1] and Features[2]. BoolValue is therefore always true for
                    // every item produced.
                    AddVehicle.Features = SelectedFeatures
                        .Select((feature, i) => new { feature, i })
                        .Where(feature => feature.feature)
                        .Select(selectedFeature => new Models.AddVehicle.Feature()
                        {
                            Code = Features[selectedFeature.i].FeatureCode,
                            BoolValue = SelectedFeatures[selectedFeature.i]
                        }).ToList();
                    break;
                case AddVehicleSpecsFields.Accessories:
                    // Selected accessories are rebuilt the same way, each marked with the Bool
                    // accessory type.
                    AddVehicle.Accessories = SelectedAccessories.Select((accessory, i) => new { accessory, i })
                        .Where(accessory => accessory.accessory)
                        .Select(selectedAccessory => new Models.AddVehicle.Accessory()
                        {
                            Code = Accessories[selectedAccessory.i].AccessoryCode,
                            Type = (int)AccessoryType.Bool
                        }).ToList();
                    break;
                case AddVehicleSpecsFields.SmokingOptions:
                    // Only index 1 (smoking) counts as allowed, so both 0 and -1 store false.
                    AddVehicle.IsSmokingAllowed = SmokingOptionIndex == 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(changedField), changedField, null);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            parameters.GetNavigationMode();
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Setup runs only when the page is reached by a new navigation. Navigating back to it
            // keeps the existing state.
            if (mode == NavigationMode.New)
            {
                TrySetFormMode(parameters);

                switch ((AddVehicleSpecsPageMode)FormMode)
                {
                    case AddVehicleSpecsPageMode.None:
                        TrySetAddVehicle(parameters);
                        break;
                    case AddVehicleSpecsPageMode.New:
                        TrySetAddVehicle(parameters);
                        await LoadData();
                        // New and Edit share the same steps. "Edit" in the method name refers to
                        // restoring previously chosen values into the UI lists.
                        await InitializeDataForEdit();
                        break;
                    case AddVehicleSpecsPageMode.Edit:
                        TrySetAddVehicle(parameters);
                        await LoadData();
                        await InitializeDataForEdit();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// On teardown, the current UI state is pushed into AddVehicle for all four fields.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            UpdateField(AddVehicleSpecsFields.Description);
            UpdateField(AddVehicleSpecsFields.Features);
            UpdateField(AddVehicleSpecsFields.Accessories);
            UpdateField(AddVehicleSpecsFields.SmokingOptions);
        }

        #endregion
    }
}
