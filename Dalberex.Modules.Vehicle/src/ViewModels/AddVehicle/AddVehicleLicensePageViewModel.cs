/*
 * Backs a form for entering or editing a vehicle's license: plate and chassis numbers, city,
 * expiry date, the two license photos, and extra documents that depend on who owns the license.
 * When the page is reached with NavigationMode.New, OnNavigation reads the form mode, resets
 * lookups through LoadData, and then fills the fields from an AddVehicle draft (New) or from an
 * existing MyVehicle (Edit), which is also turned into an AddVehicle. OnNavigationFromPush fetches
 * the user's vehicles, stores the one matching a code in StateManager, and re-enters OnNavigation
 * in Edit mode. CarLicenseOwnerOptionsIndex is the shared switch that decides which document slots
 * are shown and which stored images are loaded into them. Capture, next-step and update work is
 * handed to command handler classes that are given this instance.
 */
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Managers.Abstractions.Interfaces;
    using Common.Models;
    using Common.Models.Address;
    using Core.FE.XAM.Commands;
    using Core.FE.XAM.Enums;
    using Core.FE.XAM.Managers;
    using Core.FE.XAM.Managers.Abstractions.Interfaces;
    using Core.FE.XAM.Models;
    using Core.FE.XAM.Utilities;
    using Core.FE.XAM.Utilities.Abstractions.Interfaces;
    using Core.FE.XAM.ViewModels.Prism;
    using Core.FE.XAM.Validations;
    using Core.FE.XAM.Validations.Abstractions.Interfaces;
    using Core.FE.XAM.Validations.Commands;
    using Enums;
    using Identity.Services.Identity;
    using Models.AddVehicle;
    using Models.MyVehicle;
    using Plugin.Media.Abstractions;
    using Prism.Commands;
    using Prism.Common;
    using Prism.Navigation;
    using Prism.Services;
    using Services.Vehicle;
    using Resources;
    using Xamarin.Forms;

    /// <summary>
    /// Most bindable values are ValidatableObject&lt;string&gt; wrappers, so the validation
    /// commands below can check them by reference. Pickers and date selectors write typed
    /// properties that are then copied into these wrappers.
    /// </summary>
    public sealed class AddVehicleLicensePageViewModel : PageViewModel
    {
        /// <summary>
        /// Internal rather than private, so other types in the assembly, such as the handler
        /// classes built with this instance, can read them.
        /// </summary>
        internal readonly IVehicleService VehicleService;
        internal readonly IMediaHelper MediaHelper;
        internal readonly IUserSettingsManager UserSettingsManager;
        internal readonly IIdentityService IdentityService;

        /// <summary>
        /// Every wrapper is created up front, so code can assign .Value directly without null
        /// checks, as LoadData and the initializers do.
        /// </summary>
        private ValidatableObject<string> _licenseNumber = new ValidatableObject<string>();
        private ValidatableObject<string> _chassisNumber = new ValidatableObject<string>();
        private ValidatableObject<string> _selectedCityName = new ValidatableObject<string>();
        private ValidatableObject<string> _frontLicensePath = new ValidatableObject<string>();
        private ValidatableObject<string> _backLicensePath = new ValidatableObject<string>();
        /// <summary>
        /// Backs CommercialRegisterPath, which holds the image code for the company commercial
        /// record.
        /// </summary>
        private ValidatableObject<string> _commercialRegisterPathPath = new ValidatableObject<string>();
        private ValidatableObject<string> _expiryDateValue = new ValidatableObject<string>();
        private ValidatableObject<string> _selectedCarOwnerLicenseOption = new ValidatableObject<string>();
        private ValidatableObject<string> _frontIdPath = new ValidatableObject<string>();
        private ValidatableObject<string> _backIdPath = new ValidatableObject<string>();

        private AddVehicleLicensePageMode _formMode;
        private bool _isUserEditing;
        private bool _isUserAllowedToEdit;
        private string _licenseStatus;
        private List<City> _cities;
        private ImageSource _frontLicenseImage;
        private ImageSource _backLicenseImage;
        private ImageSource _frontIdImage;
        private ImageSource _backIdImage;
        private ImageSource _commercialRegisterImage;
        private City _selectedCity;
        private DateTime? _selectedExpiryDate;
        private ObservableCollection<BaseLookup> _carLicenseOwnerOptions;
        private AddVehicle _addVehicle;
        private MyVehicle _myVehicle;
        /// <summary>
        /// Starts at the int default of zero until LoadData sets it to -1, the value every method
        /// here treats as no owner option chosen.
        /// </summary>
        private int _carLicenseOwnerOptionsIndex;

        /// <summary>
        /// Captured media for each document slot. These are plain fields rather than bindable
        /// properties, so assigning them raises no change notification.
        /// </summary>
        internal MediaFile FrontLicenseStream;

        internal MediaFile BackLicenseStream;

        internal MediaFile FrontIdStream;

        internal MediaFile BackIdStream;

        internal MediaFile CommercialRegisterStream;

        internal bool IsPageSubmitted { get; set; }
          
        /// <summary>
        /// True once any owner option is chosen, since -1 is the only "none" value this class
        /// assigns.
        /// </summary>
        public bool ShouldMandatoryDocuments => CarLicenseOwnerOptionsIndex != -1;

        /// <summary>
        /// The front and back ID slots are shared by two cases: for another individual they hold
        /// that person's ID, and for a company they hold the tax card front and back, as the
        /// initializers below load them.
        /// </summary>
        public bool ShouldShowFrontId => CarLicenseOwnerOptionsIndex is (int)LicenseVerificationFormOption.OwnByAnotherIndividual or (int)LicenseVerificationFormOption.Company;

        public bool ShouldShowBackId => CarLicenseOwnerOptionsIndex is (int)LicenseVerificationFormOption.OwnByAnotherIndividual or (int)LicenseVerificationFormOption.Company;

        /// <summary>
        /// Only the company option adds a third document, the commercial register.
        /// </summary>
        public bool ShouldShowCommercialRegister => CarLicenseOwnerOptionsIndex == (int)LicenseVerificationFormOption.Company;

        /// <summary>
        /// A computed value with no setter; its change notification is raised from
        /// OnPropertyChanged whenever one of the three flags it reads is raised.
        /// </summary>
        public bool ShouldShowExtraDocuments => ShouldShowFrontId || ShouldShowBackId || ShouldShowCommercialRegister;

        /// <summary>
        /// Label for the shared ID slots, chosen by owner option; it is an empty string when the
        /// index is -1 or OwnByMe.
        /// </summary>
        public string IdLabel => CarLicenseOwnerOptionsIndex switch
        {
            (int)LicenseVerificationFormOption.OwnByAnotherIndividual => AppResource.uploadIDOwnerForCarLicense,
            (int)LicenseVerificationFormOption.Company => AppResource.uploadTaxID,
            _ => string.Empty
        };

        public ValidatableObject<string> SelectedCarOwnerLicenseOption
        {
            get => _selectedCarOwnerLicenseOption;
            set => SetProperty(ref _selectedCarOwnerLicenseOption, value);
        }

        public ObservableCollection<BaseLookup> CarLicenseOwnerOptions
        {
            get => _carLicenseOwnerOptions;
            set => SetProperty(ref _carLicenseOwnerOptions, value);
        }

        /// <summary>
        /// The picker-facing index of the owner option, and the value every visibility flag above
        /// is computed from.
        /// </summary>
        public int CarLicenseOwnerOptionsIndex
        {
            get => _carLicenseOwnerOptionsIndex;
            // Prism's SetProperty runs this callback only when the value actually changes. It
            // mirrors the index as text into SelectedCarOwnerLicenseOption for validation and
            // refreshes the dependent flags. For example, moving from 0 to -1 stores "-1", not
            // null.
            set => SetProperty(ref _carLicenseOwnerOptionsIndex, value, () =>
            {
                SelectedCarOwnerLicenseOption.Value = value.ToString();

                RaisePropertyChanged(nameof(ShouldMandatoryDocuments));
                RaisePropertyChanged(nameof(ShouldShowFrontId));
                RaisePropertyChanged(nameof(ShouldShowBackId));
                RaisePropertyChanged(nameof(ShouldShowCommercialRegister));
                RaisePropertyChanged(nameof(IdLabel));
            });
        }

        public AddVehicleLicensePageMode FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode, value);
        }

        public AddVehicle AddVehicle
        {
            get => _addVehicle;
            set => SetProperty(ref _addVehicle, value);
        }

        public MyVehicle MyVehicle
        {
            get => _myVehicle;
            set => SetProperty(ref _myVehicle, value);
        }

        public bool IsUserEditing
        {
            get => _isUserEditing;
            set => SetProperty(ref _isUserEditing, value);
        }

        public bool IsUserAllowedToEdit
        {
            get => _isUserAllowedToEdit;
            set => SetProperty(ref _isUserAllowedToEdit, value);
        }

        public List<City> Cities
        {
            get => _cities;
            set => SetProperty(ref _cities, value);
        }

        /// <summary>
        /// Copies the city name into SelectedCityName so the required-city check sees it. A null
        /// city clears the name through the ?. operator.
        /// </summary>
        public City SelectedCity
        {
            get => _selectedCity;
            set => SetProperty(ref _selectedCity, value, () => SelectedCityName.Value = value?.Name);
        }

        /// <summary>
        /// Not mirrored automatically: ExpiryDateValue only changes when SelectDateCommand runs.
        /// </summary>
        public DateTime? SelectedExpiryDate
        {
            get => _selectedExpiryDate;
            set => SetProperty(ref _selectedExpiryDate, value);
        }

        public string LicenseStatus
        {
            get => _licenseStatus;
            set => SetProperty(ref _licenseStatus, value);
        }

        public ValidatableObject<string> LicenseNumber
        {
            get => _licenseNumber;
            set => SetProperty(ref _licenseNumber, value);
        }

        public ValidatableObject<string> ChassisNumber
        {
            get => _chassisNumber;
            set => SetProperty(ref _chassisNumber, value);
        }

        public ImageSource FrontLicenseImage
        {
            get => _frontLicenseImage;
            set => SetProperty(ref _frontLicenseImage, value);
        }

        public ImageSource BackLicenseImage
        {
            get => _backLicenseImage;
            set => SetProperty(ref _backLicenseImage, value);
        }

        public ValidatableObject<string> FrontLicensePath
        {
            get => _frontLicensePath;
            set => SetProperty(ref _frontLicensePath, value);
        }

        public ValidatableObject<string> BackLicensePath
        {
            get => _backLicensePath;
            set => SetProperty(ref _backLicensePath, value);
        }

        public ImageSource FrontIdImage
        {
            get => _frontIdImage;
            set => SetProperty(ref _frontIdImage, value);
        }

        public ImageSource BackIdImage
        {
            get => _backIdImage;
            set => SetProperty(ref _backIdImage, value);
        }

        public ImageSource CommercialRegisterImage
        {
            get => _commercialRegisterImage;
            set => SetProperty(ref _commercialRegisterImage, value);
        }

        public ValidatableObject<string> FrontIdPath
        {
            get => _frontIdPath;
            set => SetProperty(ref _frontIdPath, value);
        }

        public ValidatableObject<string> BackIdPath
        {
            get => _backIdPath;
            set => SetProperty(ref _backIdPath, value);
        }

        public ValidatableObject<string> CommercialRegisterPath
        {
            get => _commercialRegisterPathPath;
            set => SetProperty(ref _commercialRegisterPathPath, value);
        }

        public ValidatableObject<string> SelectedCityName
        {
            get => _selectedCityName;
            set => SetProperty(ref _selectedCityName, value);
        }

        public ValidatableObject<string> ExpiryDateValue
        {
            get => _expiryDateValue;
            set => SetProperty(ref _expiryDateValue, value);
        }

        /// <summary>
        /// These expression-bodied commands build a new command instance on every read, unlike
        /// FinishLaterCommand, which is created once in the constructor.
        /// </summary>
        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// Each required check pairs a wrapper with a resource label used to name the field.
        /// </summary>
        public DelegateCommand ValidateCityCommand => new RequiredValidationCommand<string>(SelectedCityName, AppResource.city);

        public DelegateCommand ValidateFrontLicenseCommand => new RequiredValidationCommand<string>(FrontLicensePath, AppResource.image);

        public DelegateCommand ValidateBackLicenseCommand => new RequiredValidationCommand<string>(BackLicensePath, AppResource.image);

        public DelegateCommand ValidateFrontIdCommand => new RequiredValidationCommand<string>(FrontIdPath, AppResource.image);

        public DelegateCommand ValidateBackIdCommand => new RequiredValidationCommand<string>(BackIdPath, AppResource.image);

        public DelegateCommand ValidateCommercialRegisterCommand => new RequiredValidationCommand<string>(CommercialRegisterPath, AppResource.image);

        public DelegateCommand OpenNextStepCommand => new Commands.OpenAddVehicleLicenseNextStepCommandHandler(this).Subscribe();

        public DelegateCommand FinishLaterCommand { get; }

        /// <summary>
        /// The plate number goes through a different validator than the required-only checks used
        /// for the other text fields.
        /// </summary>
        public DelegateCommand ValidateLicenseNumberCommand => new ArabicOrNumbersValidationCommand<string>(LicenseNumber, AppResource.plateNumber);

        public DelegateCommand ValidateChassisNumberCommand => new RequiredValidationCommand<string>(ChassisNumber, AppResource.chassis);

        public DelegateCommand ValidateExpiryDateCommand => new RequiredValidationCommand<string>(ExpiryDateValue, AppResource.expiryDate);

        public DelegateCommand CaptureFrontLicenseCommand => new Commands.CaptureFrontLicenseCommandHandler(this).Subscribe();

        public DelegateCommand CaptureBackLicenseCommand => new Commands.CaptureBackLicenseCommandHandler(this).Subscribe();

        public DelegateCommand CaptureFrontIdCommand => new Commands.CaptureLicenseFrontOwnerIDCommandHandler(this).Subscribe();

        public DelegateCommand CaptureBackIdCommand => new Commands.CaptureLicenseBackOwnerIDCommandHandler(this).Subscribe();

        public DelegateCommand CaptureCommercialRegisterCommand => new Commands.CaptureCommercialRegisterCommandHandler(this).Subscribe();

        public DelegateCommand ValidateCarLicenseOwnerCommand => new RequiredValidationCommand<string>(SelectedCarOwnerLicenseOption, AppResource.CarLicenseOwnerRequired);

        /// <summary>
        /// Stores the chosen date as its tick count in text form. For example, DateTime.MinValue
        /// has zero ticks, so it produces an empty string, the same result as having no date at
        /// all.
        /// </summary>
        public DelegateCommand SelectDateCommand => new(() =>
        {
            if (SelectedExpiryDate.HasValue)
            {
                ExpiryDateValue.Value = SelectedExpiryDate.Value.Ticks > 0 ? SelectedExpiryDate.Value.Ticks.ToString() : string.Empty;
            }
            else
            {
                ExpiryDateValue.Value = string.Empty;
            }
        });

        public DelegateCommand UpdateVehicleLicenseCommand => new Commands.EditVehicleLicenseCommandHandler(this).Subscribe();

        /// <summary>
        /// Stores the injected services and builds FinishLaterCommand once. Navigation and dialog
        /// services go to the PageViewModel base.
        /// </summary>
        public AddVehicleLicensePageViewModel(IVehicleService vehicleService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager,
            IMediaHelper mediaHelper,
            IIdentityService identityService) : base(navigationService, pageDialogService)
        {
            UserSettingsManager = userSettingsManager;
            VehicleService = vehicleService;
            MediaHelper = mediaHelper;
            IdentityService = identityService;
            FinishLaterCommand = new DelegateCommand(async () => await FinishLater());
        }

        /// <summary>
        /// The leading slash makes this an absolute Prism navigation, so the stack is replaced by a
        /// NavigationPage hosting the car owner home page instead of pushing onto it.
        /// </summary>
        private async Task FinishLater()
        {
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }

        /// <summary>
        /// Resets the form's lookups and owner selection before either initializer runs. Cities is
        /// only replaced when StateManager holds a Country, and both initializers call
        /// Cities.FirstOrDefault, so they depend on a list being present here.
        /// </summary>
        private Task LoadData()
        {
            if (StateManager.Instance.GetItem(StateManagerConstants.Country) is Country country)
            {
                Cities = country.Cities;
            }
            
            // Each lookup pairs display text with the LicenseVerificationFormOption value written
            // as an int string.
            CarLicenseOwnerOptions = new ObservableCollection<BaseLookup>
            {
                new(AppResource.carOwnerLicenseOption, ((int)LicenseVerificationFormOption.OwnByMe).ToString()),
                new(AppResource.anotherCarOwnerLicenseOption, ((int)LicenseVerificationFormOption.OwnByAnotherIndividual).ToString()),
                new(AppResource.anotherCompanyCarOwnerLicenseOption, ((int)LicenseVerificationFormOption.Company).ToString())
            };

            // Clears the option text first, then sets the index. If the index was not already -1,
            // the setter callback then writes "-1" into the same wrapper.
            SelectedCarOwnerLicenseOption.Value = null;
            CarLicenseOwnerOptionsIndex = -1;
            SelectedExpiryDate = null;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills the form from an existing MyVehicle. It first maps the license's ownership flags
        /// to an owner option, then sets the status label and edit permission, then copies fields
        /// and images, and finally loads the extra documents that the owner option calls for.
        /// </summary>
        private Task InitializeDataForEdit()
        {
            // Company-only maps to Company, owner-only to OwnByMe, and neither flag to
            // OwnByAnotherIndividual. Both flags set, or no license at all (property patterns do
            // not match null), gives -1.
            CarLicenseOwnerOptionsIndex = MyVehicle.License switch
            {
                { OwnerCarLicense: false, OwnedByCompany: true } => (int)LicenseVerificationFormOption.Company,
                { OwnerCarLicense: true, OwnedByCompany: false } => (int)LicenseVerificationFormOption.OwnByMe,
                { OwnerCarLicense: true, OwnedByCompany: true } => -1,
                { OwnerCarLicense: false, OwnedByCompany: false } => (int)LicenseVerificationFormOption.OwnByAnotherIndividual,
                _ => -1
            };

            // NotVerified, Rejected and Expired keep the form editable, while Submitted,
            // Resubmitted and Verified lock it. Any other status leaves IsUserAllowedToEdit as
            // OnNavigation set it, which is true in Edit mode.
            switch ((LicenseVerification) MyVehicle.License.VerificationStatus)
            {
                case LicenseVerification.NotVerified:
                    LicenseStatus = AppResource.notSubmitted;
                    IsUserAllowedToEdit = true;
                    break;
                case LicenseVerification.Submitted:
                    LicenseStatus = Common.Resources.AppResource.pending;
                    IsUserAllowedToEdit = false;
                    break;
                case LicenseVerification.Verified:
                    LicenseStatus = AppResource.verified;
                    IsUserAllowedToEdit = false;
                    break;
                case LicenseVerification.Rejected:
                    LicenseStatus = Common.Resources.AppResource.rejected;
                    IsUserAllowedToEdit = true;
                    break;
                case LicenseVerification.Expired:
                    LicenseStatus = AppResource.licenseExpired;
                    IsUserAllowedToEdit = true;
                    break;
                case LicenseVerification.Resubmitted:
                    LicenseStatus = Common.Resources.AppResource.pending;
                    IsUserAllowedToEdit = false;
                    break;
            }

            // The city is matched by CityCode. No match yields null, which also clears
            // SelectedCityName through the SelectedCity setter.
            SelectedCity = Cities.FirstOrDefault(c => c.CityCode == MyVehicle.License?.CityCode);
            LicenseNumber.Value = MyVehicle.License?.PlateNumber;
            ChassisNumber.Value = MyVehicle.ChassisNumber;
            // Parses the stored expiry text with DateTimeHandler. Only SelectedExpiryDate is set
            // here; ExpiryDateValue stays unchanged until SelectDateCommand runs.
            SelectedExpiryDate = new DateTimeHandler(MyVehicle.License?.ExpiryDate, DateFormat.MinutesConst, DateFormat.IsoBasic).Date;

            // Front License
            FrontLicenseImage = ImageManager.GetImageSource(MyVehicle.License?.FrontImage);
            // The image is always replaced, but a blank image code leaves the path wrapper as it
            // was, so its validation keeps the earlier value.
            var frontLicensePath = MyVehicle.License?.FrontImage?.ImageCode;
            if (!string.IsNullOrWhiteSpace(frontLicensePath))
            {
                FrontLicensePath.Value = frontLicensePath;
            }

            // Back License
            BackLicenseImage = ImageManager.GetImageSource(MyVehicle.License?.BackImage);
            var backLicensePath = MyVehicle.License?.BackImage?.ImageCode;
            if (!string.IsNullOrWhiteSpace(backLicensePath))
            {
                BackLicensePath.Value = backLicensePath;
            }

            // Which stored images fill the shared ID slots depends on the owner option just
            // computed.
            switch (CarLicenseOwnerOptionsIndex)
            {
                case (int)LicenseVerificationFormOption.OwnByAnotherIndividual:
                {
                    // Front Id
                    FrontIdImage = ImageManager.GetImageSource(MyVehicle.License?.FrontIDImage);
                    var frontIDPath = MyVehicle.License?.FrontIDImage?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(frontIDPath))
                    {
                        FrontIdPath.Value = frontIDPath;
                    }
                    // Back Id
                    BackIdImage = ImageManager.GetImageSource(MyVehicle.License?.BackIDImage);
                    var backIDPath = MyVehicle.License?.BackIDImage?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(backIDPath))
                    {
                        BackIdPath.Value = backIDPath;
                    }
                    break;
                }
                
                // For a company, the tax card front and back reuse the ID slots, and the
                // commercial record fills the third slot.
                case (int)LicenseVerificationFormOption.Company:
                {
                    // Company tax card and commercial register
                    FrontIdImage = ImageManager.GetImageSource(MyVehicle.License?.CompanyTaxCardFrontImage);
                    var frontIDPath = MyVehicle.License?.CompanyTaxCardFrontImage?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(frontIDPath))
                    {
                        FrontIdPath.Value = frontIDPath;
                    }

                    BackIdImage = ImageManager.GetImageSource(MyVehicle.License?.CompanyTaxCardBackImage);
                    var backIDPath = MyVehicle.License?.CompanyTaxCardBackImage?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(backIDPath))
                    {
                        BackIdPath.Value = backIDPath;
                    }

                    CommercialRegisterImage = ImageManager.GetImageSource(MyVehicle.License?.CompanyCommercialRecordImage);
                    var commercialRecordPath = MyVehicle.License?.CompanyCommercialRecordImage?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(commercialRecordPath))
                    {
                        CommercialRegisterPath.Value = commercialRecordPath;
                    }
                    
                    break;
                }
                // With no owner option, or with OwnByMe, no extra documents are loaded.
                case -1:
                case (int)LicenseVerificationFormOption.OwnByMe:
                    return Task.CompletedTask;
            }
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills the form from an AddVehicle draft. The form is always editable and starts as not
        /// submitted.
        /// </summary>
        private Task InitializeDataForNewEdit()
        {
            LicenseStatus = AppResource.notSubmitted;
            IsUserAllowedToEdit = true;
            
            // Unlike the edit mapping, an owner-only draft maps to -1 rather than OwnByMe, so such
            // a draft reopens with no owner option selected. A null draft or a null license also
            // gives -1.
            CarLicenseOwnerOptionsIndex = AddVehicle?.License switch
            {
                { OwnerCarLicense: false, OwnedByCompany: true } => (int)LicenseVerificationFormOption.Company,
                { OwnerCarLicense: true, OwnedByCompany: false } => -1,
                { OwnerCarLicense: true, OwnedByCompany: true } => -1,
                { OwnerCarLicense: false, OwnedByCompany: false } => (int)LicenseVerificationFormOption.OwnByAnotherIndividual,
                _ => -1
            };
            
            // Fields and images are copied only when the draft has a license. Unlike the edit
            // path, the codes are assigned even when blank.
            if (AddVehicle?.License != null)
            {
                SelectedCity = Cities.FirstOrDefault(c => c.CityCode == AddVehicle.License.CityCode);
                LicenseNumber.Value = AddVehicle.License.PlateNumber;
                SelectedExpiryDate = new DateTimeHandler(AddVehicle.License.ExpiryDate, DateFormat.MinutesConst, DateFormat.IsoBasic).Date;

                FrontLicenseImage = ImageManager.GetImageSource(AddVehicle.License.FrontImageCode);
                FrontLicensePath.Value = AddVehicle.License.FrontImageCode;
                BackLicenseImage = ImageManager.GetImageSource(AddVehicle.License.BackImageCode);
                BackLicensePath.Value = AddVehicle.License.BackImageCode;

                // Same slot sharing as in edit: individual ID images or company tax card images go
                // into the front and back ID slots, and the company record goes into the
                // commercial register slot.
                switch (CarLicenseOwnerOptionsIndex)
                {
                    case (int)LicenseVerificationFormOption.OwnByAnotherIndividual:
                        FrontIdImage = ImageManager.GetImageSource(AddVehicle.License.FrontIDImageCode);
                        FrontIdPath.Value = AddVehicle.License.FrontIDImageCode;
                        BackIdImage = ImageManager.GetImageSource(AddVehicle.License.BackIDImageCode);
                        BackIdPath.Value = AddVehicle.License.BackIDImageCode;
                        break;

                    case (int)LicenseVerificationFormOption.Company:
                        FrontIdImage = ImageManager.GetImageSource(AddVehicle.License.CompanyTaxCardFrontImageCode);
                        FrontIdPath.Value = AddVehicle.License.CompanyTaxCardFrontImageCode;
                        BackIdImage = ImageManager.GetImageSource(AddVehicle.License.CompanyTaxCardBackImageCode);
                        BackIdPath.Value = AddVehicle.License.CompanyTaxCardBackImageCode;
                        CommercialRegisterImage = ImageManager.GetImageSource(AddVehicle.License.CompanyCommercialRecordImageCode);
                        CommercialRegisterPath.Value = AddVehicle.License.CompanyCommercialRecordImageCode;
                        break;
                }
                
            }

            // Outside the guard, so the chassis number is copied, or set to null, even when the
            // draft has no license.
            ChassisNumber.Value = AddVehicle?.ChassisNumber;

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Falls back to None when the parameter is absent or cannot be read as the enum.
        /// OnNavigation then shows a read-only form.
        /// </summary>
        private void TrySetFormMode(IParameters parameters)
        {
            if (!parameters.TryGetValue(NavigationParameterConstants.AddVehicleLicensePageMode, out AddVehicleLicensePageMode formMode))
            {
                formMode = AddVehicleLicensePageMode.None;
            }

            FormMode = formMode;
        }
        
        /// <summary>
        /// Prefers a navigation parameter, then the copy kept in StateManager, then an empty
        /// MyVehicle, so MyVehicle is never null afterwards.
        /// </summary>
        private void TrySetMyVehicle(IParameters parameters)
        {
            if (parameters.TryGetValue(NavigationParameterConstants.Vehicle, out MyVehicle vehicle))
            {
                MyVehicle = vehicle;
            }
            else
            {
                MyVehicle = StateManager.Instance.GetItem(StateManagerConstants.MyVehicle) as MyVehicle ?? new MyVehicle();
            }
        }

        /// <summary>
        /// Reads the same Vehicle key as TrySetMyVehicle but asks for the draft type, with the same
        /// StateManager-then-empty fallback.
        /// </summary>
        private void TrySetAddVehicle(IParameters parameters)
        {
            if (parameters.TryGetValue(NavigationParameterConstants.Vehicle, out AddVehicle addVehicle))
            {
                AddVehicle = addVehicle;
            }
            else
            {
                AddVehicle = StateManager.Instance.GetItem(StateManagerConstants.AddVehicle) as AddVehicle ?? new AddVehicle();
            }
        }

        /// <summary>
        /// Setup runs only for NavigationMode.New; other modes just toggle the loading indicator
        /// and keep the current form. LoadData must run before the mode branch because it supplies
        /// Cities and resets the owner index that the initializers overwrite.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            if (mode == NavigationMode.New)
            {
                // Try set arguments
                TrySetFormMode(parameters);

                await LoadData();
                
                switch (FormMode)
                {
                    case AddVehicleLicensePageMode.None:
                    {
                        IsUserEditing = false;
                        IsUserAllowedToEdit = false;
                        break;
                    }
                    case AddVehicleLicensePageMode.New:
                    {
                        TrySetAddVehicle(parameters);
                        IsUserEditing = true;
                        IsUserAllowedToEdit = true;
                        await InitializeDataForNewEdit();
                        break;
                    }
                    // Edit mode also builds an AddVehicle from the loaded MyVehicle, so later
                    // steps can work from the draft shape.
                    case AddVehicleLicensePageMode.Edit:
                    {
                        TrySetMyVehicle(parameters);
                        AddVehicle = new AddVehicle(MyVehicle);
                        IsUserEditing = true;
                        IsUserAllowedToEdit = true;
                        await InitializeDataForEdit();
                        break;
                    }
                    default:
                        // Reached only for a mode value outside the three handled cases.
                        throw new ArgumentOutOfRangeException();
                }
            }

            HideLoading();
        }

        /// <summary>
        /// Entered from a push with a vehicle code. The matching vehicle is stored in StateManager
        /// before OnNavigation runs, because the parameters carry only the code, so TrySetMyVehicle
        /// finds no Vehicle parameter and falls back to the stored copy.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            ShowLoading();

            string vehicleCode = null;
            if (parameters?.TryGetValue(NavigationParameterConstants.VehicleCode, out vehicleCode) == true && !string.IsNullOrWhiteSpace(vehicleCode))
            {
                BaseResponse<List<MyVehicle>> myVehiclesResposnse = await VehicleService.GetMyVehicles();
                // Matches the code with case-sensitive string equality; when nothing matches, no
                // form is loaded.
                MyVehicle myVehicle = myVehiclesResposnse.Data.FirstOrDefault(myVehicle => myVehicle.VehicleCode.Equals(vehicleCode));

                if (myVehicle != null)
                {
                    MyVehicle = myVehicle;
                    AddVehicle = new AddVehicle(MyVehicle);
                    StateManager.Instance.SetItem(StateManagerConstants.AddVehicle, AddVehicle);
                    StateManager.Instance.SetItem(StateManagerConstants.MyVehicle, MyVehicle);
                    // Adds Edit mode so TrySetFormMode selects InitializeDataForEdit on the
                    // re-entry.
                    parameters.Add(NavigationParameterConstants.AddVehicleLicensePageMode, AddVehicleLicensePageMode.Edit);
                    await OnNavigation(parameters, NavigationMode.New);
                }
            }
        }

        /// <summary>
        /// Chains change notification for the computed ShouldShowExtraDocuments. A single index
        /// change raises it three times, once for each visibility flag the index setter raises.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (string.Equals(args.PropertyName, nameof(ShouldShowFrontId)))
            {
                RaisePropertyChanged(nameof(ShouldShowExtraDocuments));
            }

            if (string.Equals(args.PropertyName, nameof(ShouldShowBackId)))
            {
                RaisePropertyChanged(nameof(ShouldShowExtraDocuments));
            }

            if (string.Equals(args.PropertyName, nameof(ShouldShowCommercialRegister)))
            {
                RaisePropertyChanged(nameof(ShouldShowExtraDocuments));
            }
        }

    }
}
