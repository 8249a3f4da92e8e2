/*
 * Backs a page for entering or viewing a vehicle's insurance policy: provider text, expiry date
 * and a policy scan image, with the provider, expiry and scan each checked through a validatable
 * value by a required-field command. On a new navigation, OnNavigation reads the form mode from
 * the parameters, LoadData picks the vehicle from the parameters or from shared StateManager
 * items, and InitializeDataForEdit fills the fields and the status and edit flags from the
 * vehicle's insurance document, the add-vehicle insurance, or a saved draft. OnNavigationFromPush
 * fetches a vehicle by code, stores it in StateManager and then runs that same path in Edit mode.
 * Capture, submit and update work is done by separate command handlers that are given this
 * instance. If the page is destroyed while IsPageSubmitted is false, the entered values are saved
 * as an "Insurance" draft that SetUpAsNew can restore on a later visit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    internal sealed class AddInsurancePolicyPageViewModel : PageViewModel
    {
        /// <summary>
        /// Internal rather than private, so the command handlers built with this view model
        /// instance can reach these services.
        /// </summary>
        internal readonly IMediaHelper MediaHelper;
        internal readonly ICameraService CameraService;
        internal readonly IBlobService BlobService;
        internal readonly IVehicleService VehicleService;
        #region properties

        internal MediaFile PolicyScanStream;
        /// <summary>
        /// Image code of the policy scan, taken from a restored draft, the vehicle's insurance
        /// image or the add-vehicle insurance, and written back into the draft by Destroy.
        /// </summary>
        internal string PolicyScanCode;
        
        private AddInsurancePolicyPageMode _formMode;
        public AddInsurancePolicyPageMode FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode, value);
        }

        /// <summary>
        /// Set from the "VerificationStatus" navigation parameter before InitializeDataForEdit
        /// runs, and NotSubmitted when that parameter is absent. A Rejected value stops a draft
        /// from being restored, and an Expired value stops the document's fields from being copied
        /// into the form.
        /// </summary>
        private VerificationStatus _insuranceVerificationStatus;
        
        /// <summary>
        /// Starts true in the constructor. LoadData sets it true for Edit and EditInsuranceOnly,
        /// and the New case of OnNavigation then sets it false.
        /// </summary>
        private bool _isUserEditing;
        public bool IsUserEditing
        {
            get => _isUserEditing;
            set => SetProperty(ref _isUserEditing, value);
        }

        /// <summary>
        /// Decided by the insurance verification status: false while the document is submitted,
        /// verified or verified-not-insured, and true otherwise.
        /// </summary>
        private bool _isUserAllowedToEdit;
        public bool IsUserAllowedToEdit
        {
            get => _isUserAllowedToEdit;
            set => SetProperty(ref _isUserAllowedToEdit, value);
        }

        private string _insuranceStatus;
        public string InsuranceStatus
        {
            get => _insuranceStatus;
            set => SetProperty(ref _insuranceStatus, value);
        }

        private Models.AddVehicle.AddVehicle _addVehicle;
        public Models.AddVehicle.AddVehicle AddVehicle
        {
            get => _addVehicle;
            set => SetProperty(ref _addVehicle, value);
        }

        private Models.MyVehicle.MyVehicle _myVehicle;

        public Models.MyVehicle.MyVehicle MyVehicle
        {
            get => _myVehicle;
            set => SetProperty(ref _myVehicle, value);
        }

        private ValidatableObject<string> _insuranceProviderText = new ValidatableObject<string>();
        public ValidatableObject<string> InsuranceProviderText
        {
            get => _insuranceProviderText;
            set => SetProperty(ref _insuranceProviderText, value);
        }

        /// <summary>
        /// Date bound to the picker. SelectDateCommand copies it into SelectedExpiryDateValue so
        /// that the required-field check has a string to test.
        /// </summary>
        private DateTime? _selectedExpiryDateTime;
        public DateTime? SelectedExpiryDate
        {
            get => _selectedExpiryDateTime;
            set => SetProperty(ref _selectedExpiryDateTime, value);
        }

        private ValidatableObject<string> _policyScanPath = new ValidatableObject<string>();
        public ValidatableObject<string> PolicyScanPath
        {
            get => _policyScanPath;
            set => SetProperty(ref _policyScanPath, value);
        }

        private ImageSource _policyScanImage;
        public ImageSource PolicyScanImage
        {
            get => _policyScanImage;
            set => SetProperty(ref _policyScanImage, value);
        }

        /// <summary>
        /// Holds the expiry date's Ticks as text, or an empty string when there is no date. In this
        /// class only ExecuteSelectDateCommand writes it, so setting SelectedExpiryDate from code
        /// leaves it unchanged until that command runs.
        /// </summary>
        private ValidatableObject<string> _selectedExpiryDateValue = new ValidatableObject<string>();

        public ValidatableObject<string> SelectedExpiryDateValue
        {
            get => _selectedExpiryDateValue;
            set => SetProperty(ref _selectedExpiryDateValue, value);
        }

        /// <summary>
        /// Read by Destroy; while it is false, the form contents are stored as a draft when the
        /// page is torn down.
        /// </summary>
        public bool IsPageSubmitted { get; set; }
        #endregion

        #region Commands
        private ICommand _validateInsuranceProviderCommand;
        /// <summary>
        /// Created on first read and cached, so every binding shares the same command instance.
        /// </summary>
        public ICommand ValidateInsuranceProviderCommand => _validateInsuranceProviderCommand ??= new RequiredValidationCommand<string>(InsuranceProviderText, AppResource.insuranceProvider);

        private ICommand _selectDateCommand;
        public ICommand SelectDateCommand => _selectDateCommand ??= new DelegateCommand(ExecuteSelectDateCommand, CanExecuteSelectDateCommand);

        private ICommand _capturePolicyScanCommand;
        public ICommand CapturePolicyScanCommand => _capturePolicyScanCommand ??= new CapturePolicyScanCommandHandler(this).Subscribe();

        /// <summary>
        /// Unlike the cached commands, this getter and the next one build a new command on every
        /// read.
        /// </summary>
        public ICommand ValidateSelectedExpiryDateCommand => new RequiredValidationCommand<string>(SelectedExpiryDateValue, AppResource.expiryDate);

        public ICommand ValidatePolicyScanCommand => new RequiredValidationCommand<string>(PolicyScanPath, AppResource.image);

        private ICommand _submitVehicleInsuranceCommand;
        public ICommand SubmitVehicleInsuranceCommand => _submitVehicleInsuranceCommand ??= new SubmitVehicleInsuranceCommandHandler(this).Subscribe();

        private ICommand _goBackCommand;
        public ICommand GoBackCommand => _goBackCommand ??= new NavigationCommandHandler(NavigationService).GoBack();

        private ICommand _updateVehicleInsuranceCommand;
        public ICommand UpdateVehicleInsuranceCommand => _updateVehicleInsuranceCommand ??= new UpdateVehicleInsuranceCommandHandler(this).Subscribe();

        #endregion


        #region Constructor
        /// <summary>
        /// Both flags start true and are recalculated by OnNavigation once a form mode is known.
        /// </summary>
        public AddInsurancePolicyPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
                                               IMediaHelper mediaHelper, ICameraService cameraService, IBlobService blobService, IVehicleService vehicleService) : base(navigationService, pageDialogService)
        {
            MediaHelper = mediaHelper;
            CameraService = cameraService;
            BlobService = blobService;
            VehicleService = vehicleService;
            IsUserEditing = true;
            IsUserAllowedToEdit = true;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Turns the picked date into the text that the required check inspects. A date whose Ticks
        /// is 0 (DateTime.MinValue) gives an empty string, so it fails validation exactly as if no
        /// date had been picked.
        /// </summary>
        private void ExecuteSelectDateCommand()
        {
            if (SelectedExpiryDate.HasValue)
            {
                SelectedExpiryDateValue.Value = SelectedExpiryDate.Value.Ticks > 0 ? SelectedExpiryDate.Value.Ticks.ToString() : string.Empty;
            }
            else
            {
                SelectedExpiryDateValue.Value = string.Empty;
            }
        }
        private bool CanExecuteSelectDateCommand()
        {
            return true;
        }
        #endregion

        #region Main Methods
        /// <summary>
        /// Finds the vehicle to edit. It uses the "Vehicle" parameter if present, otherwise the
        /// StateManager "MyVehicle" item. AddVehicle is then built from that vehicle, or read from
        /// StateManager "AddVehicle" when no vehicle was found. Both branches do the same lookup.
        /// The method runs synchronously and returns a completed task.
        /// </summary>
        private Task LoadData(IParameters parameters)
        {
            // Provisional value: the New case in OnNavigation overwrites it after this method
            // returns.
            IsUserEditing = FormMode == AddInsurancePolicyPageMode.Edit || FormMode == AddInsurancePolicyPageMode.EditInsuranceOnly;
            if (IsUserEditing)
            {
                if (parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle vehicle))
                {
                    MyVehicle = vehicle;
                }
                else
                {
                    MyVehicle = StateManager.Instance.GetItem("MyVehicle") as Models.MyVehicle.MyVehicle;
                }
                if (MyVehicle != null)
                {
                    AddVehicle = new Models.AddVehicle.AddVehicle(MyVehicle);
                }
                else
                {
                    AddVehicle = StateManager.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle;
                }
                // In EditInsuranceOnly mode an "Insurance" parameter replaces the vehicle's
                // insurance document, and InitializeDataForEdit then reads that document. It is
                // ignored when no vehicle was found.
                if (FormMode == AddInsurancePolicyPageMode.EditInsuranceOnly && parameters.TryGetValue("Insurance", out Common.Models.MyVehicle.Insurance insurance) && MyVehicle != null)
                {
                    MyVehicle.InsuranceDocument = insurance;
                }
            }
            else
            {
                if (parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle vehicle))
                {
                    MyVehicle = vehicle;
                }
                else
                {
                    MyVehicle = StateManager.Instance.GetItem("MyVehicle") as Models.MyVehicle.MyVehicle;
                }
                if (MyVehicle != null)
                {
                    AddVehicle = new Models.AddVehicle.AddVehicle(MyVehicle);
                }
                else
                {
                    AddVehicle = StateManager.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle;
                }
            }

            // Clears any earlier date; in None mode nothing sets it again.
            SelectedExpiryDate = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills the form using this precedence: the vehicle's insurance document, then the
        /// add-vehicle insurance, then a draft or an empty form through SetUpAsNew. It relies on
        /// MyVehicle, AddVehicle and _insuranceVerificationStatus being set beforehand.
        /// </summary>
        private Task InitializeDataForEdit()
        {
            // Treats the insurance as not yet submitted and editable, and restores the saved
            // "Insurance" draft only when that draft belongs to the same vehicle code and the
            // status is not Rejected. For example, a draft saved for one vehicle is ignored when a
            // different vehicle is opened, and the form falls back to the add-vehicle provider
            // name with no date or image.
            void SetUpAsNew()
            {
                InsuranceStatus = AppResource.notSubmitted;
                IsUserAllowedToEdit = true;
                var editInsurance = StateManager.Instance.GetItem("Insurance") as EditInsurance;
                if (editInsurance != null && editInsurance.VehicleCode == MyVehicle?.VehicleCode && _insuranceVerificationStatus != VerificationStatus.Rejected)
                {
                    InsuranceProviderText.Value = editInsurance.InsuranceProvider;
                    SelectedExpiryDate = new DateTimeHandler(editInsurance.ExpiryDate).Date;
                    // A preview is built only when the draft has an image code; the path and code
                    // are copied either way.
                    if (editInsurance.ImageCode != null)
                    {
                        PolicyScanImage = ImageManager.GetImageSource(editInsurance.ImageCode, null, ImageSize.Large);
                    }
                    PolicyScanPath.Value = editInsurance.ImageCode;
                    PolicyScanCode = editInsurance.ImageCode;
                }
                else
                {
                    InsuranceProviderText.Value = AddVehicle?.Insurance?.ProviderName;
                    SelectedExpiryDate = null;
                    PolicyScanImage = null;
                    PolicyScanPath.Value = null;
                }
            }
            // With neither source present, the form starts as new or restored from the draft.
            if (MyVehicle?.InsuranceDocument == null && AddVehicle?.Insurance == null)
            {
                SetUpAsNew();

            }
            else
            {
                var myVehicleInsuranceDocument = MyVehicle?.InsuranceDocument;
                var addVehicleInsuranceDocument = AddVehicle?.Insurance;

                if (myVehicleInsuranceDocument != null)
                {
                    // Submitted, Verified and VerifiedNotInsured lock the form; NotSubmitted,
                    // Rejected and Expired leave it editable. Expired is shown with the
                    // licenseExpired text.
                    switch (myVehicleInsuranceDocument.VerificationStatus)
                    {
                        case Common.Enums.InsuranceVerification.NotSubmitted:
                            InsuranceStatus = AppResource.notSubmitted;
                            IsUserAllowedToEdit = true;
                            break;
                        case Common.Enums.InsuranceVerification.Submitted:
                            InsuranceStatus = Common.Resources.AppResource.pending;
                            IsUserAllowedToEdit = false;
                            break;
                        case Common.Enums.InsuranceVerification.Verified:
                            InsuranceStatus = AppResource.verified;
                            IsUserAllowedToEdit = false;
                            break;
                        case Common.Enums.InsuranceVerification.Rejected:
                            InsuranceStatus = Common.Resources.AppResource.rejected;
                            IsUserAllowedToEdit = true;
                            break;
                        case Common.Enums.InsuranceVerification.Expired:
                            InsuranceStatus = AppResource.licenseExpired;
                            IsUserAllowedToEdit = true;
                            break;
                        case Common.Enums.InsuranceVerification.VerifiedNotInsured:
                            InsuranceStatus = Common.Resources.AppResource.pending;
                            IsUserAllowedToEdit = false;
                            break;
                    }

                    // This checks the navigation parameter's status, not the document's. When it
                    // is Expired, the document's values are not copied, so the expiry stays null
                    // from LoadData and the user enters a new policy.
                    if (_insuranceVerificationStatus != VerificationStatus.Expired)
                    {
                        InsuranceProviderText.Value = myVehicleInsuranceDocument.ProviderName;

                        // A blank expiry string becomes no date instead of being parsed.
                        if (string.IsNullOrWhiteSpace(myVehicleInsuranceDocument.ExpiryDate))
                        {
                            SelectedExpiryDate = null;
                        }
                        else
                        {
                            SelectedExpiryDate = new DateTimeHandler(myVehicleInsuranceDocument.ExpiryDate).Date;
                        }

                        // When the document has no Image, both the path and the code become null.
                        PolicyScanImage = ImageManager.GetImageSource(myVehicleInsuranceDocument.Image);
                        PolicyScanPath.Value = myVehicleInsuranceDocument.Image?.ImageCode;
                        PolicyScanCode = myVehicleInsuranceDocument.Image?.ImageCode;
                    }
                }

                else if (addVehicleInsuranceDocument != null)
                {
                    // Insurance coming from the add-vehicle model is always unsubmitted and
                    // editable. Its image code is kept, but the preview and path are cleared, so
                    // the scan's required check sees no path until a new scan is set.
                    InsuranceStatus = AppResource.notSubmitted;
                    IsUserAllowedToEdit = true;
                    InsuranceProviderText.Value = addVehicleInsuranceDocument.ProviderName;
                    if (string.IsNullOrWhiteSpace(addVehicleInsuranceDocument.ExpiryDate))
                    {
                        SelectedExpiryDate = null;
                    }
                    else
                    {
                        SelectedExpiryDate = new DateTimeHandler(addVehicleInsuranceDocument.ExpiryDate).Date;
                    }
                    PolicyScanImage = null;
                    PolicyScanPath.Value = null;
                    PolicyScanCode = addVehicleInsuranceDocument.ImageCode;
                }
                else
                {
                    SetUpAsNew();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A missing mode parameter becomes None, and OnNavigation then does no further setup.
        /// </summary>
        private void TrySetFormMode(IParameters parameters)
        {
            if (!parameters.TryGetValue("AddInsurancePolicyPageMode", out AddInsurancePolicyPageMode mode))
            {
                mode = AddInsurancePolicyPageMode.None;
            }

            FormMode = mode;
        }

        /// <summary>
        /// Data is loaded only for NavigationMode.New, so returning to this page keeps the values
        /// already on the form.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();
            if (navigationMode == NavigationMode.New)
            {
                TrySetFormMode(parameters);
                await LoadData(parameters);
                switch (FormMode)
                {
                    case AddInsurancePolicyPageMode.None:
                        break;
                    case AddInsurancePolicyPageMode.New:
                    {
                        // The status must be stored before InitializeDataForEdit, which reads it
                        // to decide whether to restore a draft or copy the document.
                        _insuranceVerificationStatus = parameters.ContainsKey("VerificationStatus") ? (VerificationStatus)parameters["VerificationStatus"] : VerificationStatus.NotSubmitted;
                        // New mode shows the form as not editing, while IsUserAllowedToEdit is
                        // left as InitializeDataForEdit decides from the status.
                        IsUserEditing = false;
                        await InitializeDataForEdit();
                        break;
                    }
                    case AddInsurancePolicyPageMode.Edit:
                    {
                        _insuranceVerificationStatus = parameters.ContainsKey("VerificationStatus") ? (VerificationStatus)parameters["VerificationStatus"] : VerificationStatus.NotSubmitted;
                        // Edit access is forced on here, but InitializeDataForEdit can turn it off
                        // again for a submitted or verified document.
                        IsUserEditing = true;
                        IsUserAllowedToEdit = true;
                        await InitializeDataForEdit();
                        break;
                    }
                    case AddInsurancePolicyPageMode.EditInsuranceOnly:
                    {
                        _insuranceVerificationStatus = parameters.ContainsKey("VerificationStatus") ? (VerificationStatus)parameters["VerificationStatus"] : VerificationStatus.NotSubmitted;
                        IsUserEditing = true;
                        IsUserAllowedToEdit = true;
                        await InitializeDataForEdit();
                        break;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            HideLoading();
        }

        /// <summary>
        /// Handles opening the page by vehicle code: it fetches the user's vehicles and looks for
        /// an exact code match. If none matches, it returns without loading the form.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            if (parameters?.ContainsKey("VehicleCode") == true)
            {
                var vehicleCode = parameters.GetValue<string>("VehicleCode");

                var myVehicleListResponse = await VehicleService.GetMyVehicles();
                MyVehicle = myVehicleListResponse?.Data?.FirstOrDefault(myVehicle => myVehicle.VehicleCode.Equals(vehicleCode));
                if (MyVehicle == null)
                {
                    return;
                }
                AddVehicle = new Models.AddVehicle.AddVehicle(MyVehicle);
                // No "Vehicle" parameter is added, so LoadData finds this vehicle through the
                // StateManager "MyVehicle" item stored here.
                StateManager.Instance.SetItem("AddVehicle", AddVehicle);
                StateManager.Instance.SetItem("MyVehicle", MyVehicle);
                // Forces Edit mode and reuses the normal new-navigation path so the form is filled
                // the same way.
                parameters.Add("AddInsurancePolicyPageMode", AddInsurancePolicyPageMode.Edit);
                await OnNavigation(parameters, NavigationMode.New);
            }
        }

        /// <summary>
        /// Saves unsubmitted input as the "Insurance" draft, keyed by vehicle code, which
        /// SetUpAsNew restores when the same vehicle is opened again.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (!IsPageSubmitted)
            {
                StateManager.Instance.SetItem("Insurance", new EditInsurance()
                {
                    IsStandardInsurance = false,
                    VehicleCode = MyVehicle?.VehicleCode,
                    ImageCode = PolicyScanCode,
                    InsuranceProvider = InsuranceProviderText.Value,
                    ExpiryDate = SelectedExpiryDate.HasValue ? new DateTimeHandler(SelectedExpiryDate.Value).Value : null,
                });
            }
        }
        #endregion
    }
}
