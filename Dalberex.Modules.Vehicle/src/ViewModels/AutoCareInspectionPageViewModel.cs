/*
 * View model for the auto-care inspection page of a vehicle. It holds the vehicle, the add-vehicle
 * model and the inspection model, the photo of the inspection results, and an inspection date with
 * its picker range. The capture, submit, skip and update commands each hand this view model to a
 * separate handler class. The constructor seeds the three models from StateManager. A new
 * navigation can then replace them from a "Vehicle" parameter, and on the edit path
 * InitializeDataForEdit reloads the vehicle from the service and turns its verification status
 * into a status text and an edit permission. A pushed vehicle code triggers the same reload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Helper;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Core.FE.XAM.Services.Abstractions.Models;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    using AutoCareInspection = Dalberex.Modules.Vehicle.Models.MyVehicle.AutoCareInspection;
    public sealed class AutoCareInspectionPageViewModel : PageViewModel
    {
        #region -- Public Properties --

        /// <summary>
        /// The services are public or internal fields rather than constructor-only locals. The
        /// command handlers below receive the whole view model as their only argument.
        /// </summary>
        public readonly IVehicleService VehicleService;
        public readonly IMediaHelper MediaHelper;
        internal readonly IBlobService BlobService;
        public readonly ICameraService CameraService;

        /// <summary>
        /// This is a plain auto-property, so replacing it raises no change notification. Its type
        /// is written with the AddVehicle model namespace, not the using alias, which names the
        /// MyVehicle model.
        /// </summary>
        public Models.AddVehicle.AutoCareInspection AutoCareInspection { get; set; }

        private string _autoCareInspectionStatus;
        private MyVehicle _myVehicle;
        private Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle _addVehicle;
        /// <summary>
        /// Both flags start as true, but a new navigation always assigns IsUserEditing. It assigns
        /// IsUserAllowedToEdit on every path except an unlisted verification status.
        /// </summary>
        private bool _isUserEditing = true;
        private bool _isUserAllowedToEdit = true;
        
        private DateTime _selectedInsuranceDate;
        private DateTime _maxInsuranceDate;
        private DateTime _minInsuranceDate;
        /// <summary>
        /// Holds the chosen inspection date as a tick-count string, which
        /// SelectInsuranceDateCommand fills and ValidateInsuranceDateCommand checks.
        /// </summary>
        ValidatableObject<string> _insuranceDateValue = new ValidatableObject<string>();

        public Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle AddVehicle
        {
            get => _addVehicle;
            set => SetProperty(ref _addVehicle, value);
        }

        public DateTime SelectedInsuranceDate
        {
            get => _selectedInsuranceDate;
            set => SetProperty(ref _selectedInsuranceDate, value);
        }

        public DateTime MaxInsuranceDate
        {
            get => _maxInsuranceDate;
            set => SetProperty(ref _maxInsuranceDate, value);
        }

        public DateTime MinInsuranceDate
        {
            get => _minInsuranceDate;
            set => SetProperty(ref _minInsuranceDate, value);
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


        public ImageSource _inspectionResultsImage;
        public ImageSource InspectionResultsImage
        {
            get => _inspectionResultsImage;
            set => SetProperty(ref _inspectionResultsImage, value);
        }

        public MediaFile InspectionResultsStream;

        public ValidatableObject<string> __inspectionResultsImagePath = new ValidatableObject<string>();

        public ValidatableObject<string> InspectionResultsImagePath
        {
            get => __inspectionResultsImagePath;
            set => SetProperty(ref __inspectionResultsImagePath, value);
        }

        public string AutoCareInspectionStatus
        {
            get => _autoCareInspectionStatus;
            set => SetProperty(ref _autoCareInspectionStatus, value);
        }

        public ValidatableObject<string> InsuranceDateValue
        {
            get => _insuranceDateValue;
            set => SetProperty(ref _insuranceDateValue, value);
        }
        #endregion

        #region -- Commands --

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new handler and a new
        /// DelegateCommand.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand CaputureInspectionResults =>
            new CaputureInspectionResultsCommandHandler(this).Subscribe();

        /// <summary>
        /// Marks the inspection image as required by validating the path value.
        /// InitializeDataForEdit fills that value with the stored image code.
        /// </summary>
        public DelegateCommand ValidateInspectionImageCommand => 
            new RequiredValidationCommand<string>(InspectionResultsImagePath, AppResource.image);

        public DelegateCommand SubmitAutoCareCommand =>
            new SubmitAutoCareCommandHandler(this).Subscribe();

        public DelegateCommand SkipCommand =>
            new SkipAutoCareInspectionCommandHandler(this).Subscribe();

        public DelegateCommand UpdateAutoCareInspectionCommand =>
            new EditVehicle.Commands.EditVehicleAutoCareInspectionCommandHandler(this).Subscribe();


        /// <summary>
        /// Copies the picked date into InsuranceDateValue as its tick count. A default DateTime
        /// (midnight, 1 January 0001) has Ticks 0 and so stores null instead of "0".
        /// </summary>
        public DelegateCommand SelectInsuranceDateCommand => new DelegateCommand(() =>
        {
            InsuranceDateValue.Value = SelectedInsuranceDate.Ticks > 0 ? SelectedInsuranceDate.Ticks.ToString() : null;
        });

        /// <summary>
        /// The two DateTimeHandler bounds are one year before today and today, computed each time
        /// the property is read. They are narrower than the ten-year picker minimum set in
        /// OnNavigation.
        /// </summary>
        public DelegateCommand ValidateInsuranceDateCommand => 
            new DateTimeValidationCommand<string>(
                InsuranceDateValue,
                AppResource.insuranceDate,
                true, 
                new DateTimeHandler(DateTime.Today.AddYears(-1), DateFormat.Ticks12),
                new DateTimeHandler(DateTime.Today, DateFormat.Ticks12));
        #endregion

        #region -- Constructors --

        /// <summary>
        /// The `as` cast yields null when StateManager has no item under the key or holds another
        /// type. In that case each model starts as a new empty instance.
        /// </summary>
        public AutoCareInspectionPageViewModel(IVehicleService vehicleService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICameraService cameraService,
            IMediaHelper mediaHelper,
            IBlobService blobService) : base(navigationService, pageDialogService)
        {
            CameraService = cameraService;
            VehicleService = vehicleService;
            MediaHelper = mediaHelper;
            BlobService = blobService;

            AutoCareInspection = StateManager.Instance.GetItem(AppConstants.AutoCareInspection)
                as Models.AddVehicle.AutoCareInspection ?? new Models.AddVehicle.AutoCareInspection();

            MyVehicle = StateManager.Instance.GetItem(AppConstants.MyVehicle)
                as MyVehicle ?? new MyVehicle();

            AddVehicle = StateManager.Instance.GetItem(AppConstants.AddVehicle)
                as Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle ?? new Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle();
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Fetches all of the user's vehicles and keeps the one whose VehicleCode equals the
        /// current one. It stores that vehicle back into StateManager and rebuilds AddVehicle from
        /// it. The AutoCareInspection property is not reassigned here. Callers must set
        /// MyVehicle.VehicleCode first, since that is the only match key.
        /// </summary>
        private async Task InitializeDataForEdit()
        {
            var myVehicles = await VehicleService.GetMyVehicles();

            // FirstOrDefault gives null when no vehicle matches; the current vehicle is then kept.
            MyVehicle = myVehicles.Data.FirstOrDefault(V => V.VehicleCode == MyVehicle.VehicleCode) ?? MyVehicle;
            StateManager.Instance.SetItem(AppConstants.MyVehicle, MyVehicle);

            AddVehicle = new Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle(MyVehicle);

            // The page shows an existing submission only when both the inspection and its image
            // are present. Otherwise it opens for a fresh capture with editing allowed.
            if(MyVehicle.AutoCareInspection != null && MyVehicle.AutoCareInspection.Image != null)
            {
                IsUserEditing = true;

                // NotSubmitted and Rejected keep the photo editable, while Submitted, Verified and
                // GeneratingDocument lock it. For example, Rejected shows the rejected text with
                // IsUserAllowedToEdit true. An unlisted status leaves both the text and the flag
                // as they were.
                switch (MyVehicle.AutoCareInspection.VerificationStatus)
                {
                    case VerificationStatus.NotSubmitted:
                        AutoCareInspectionStatus = AppResource.pleaseTakephoto;
                        IsUserAllowedToEdit = true;
                        break;
                    case VerificationStatus.Submitted:
                        AutoCareInspectionStatus = Common.Resources.AppResource.pending;
                        IsUserAllowedToEdit = false;
                        break;
                    case VerificationStatus.Verified:
                        AutoCareInspectionStatus = AppResource.verified;
                        IsUserAllowedToEdit = false;
                        break;
                    case VerificationStatus.Rejected:
                        AutoCareInspectionStatus = Common.Resources.AppResource.rejected;
                        IsUserAllowedToEdit = true;
                        break;
                    case VerificationStatus.GeneratingDocument:
                        AutoCareInspectionStatus = Common.Resources.AppResource.pending;
                        IsUserAllowedToEdit = false;
                        break;
                    default:
                        break;
                }
                // The stored image code goes into the validated path value, so the required-image
                // check passes without a new photo.
                InspectionResultsImage = ImageManager.GetImageSource(MyVehicle.AutoCareInspection.Image);
                InspectionResultsImagePath.Value = MyVehicle.AutoCareInspection.Image?.ImageCode;

                // When no inspection date was saved, the picker starts at today instead of a
                // default DateTime.
                if (!MyVehicle.AutoCareInspection.InspectionDate.HasValue)
                {
                    SelectedInsuranceDate = DateTime.Today;
                }              
                else
                {
                    SelectedInsuranceDate = MyVehicle.AutoCareInspection.InspectionDate.Value;
                }
            }
            else
            {
                IsUserAllowedToEdit = true;
                IsUserEditing = false;
            }
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// All work happens only for NavigationMode.New, so returning to this page keeps its
        /// current state.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();
            NavParams = parameters;

            if (navigationMode == NavigationMode.New)
            {
                if (parameters.ContainsKey(AppConstants.Vehicle))
                {
                    // A direct cast is used here, so a "Vehicle" value that is not a MyVehicle
                    // throws instead of being ignored.
                    MyVehicle = (MyVehicle)parameters[AppConstants.Vehicle];
                    AddVehicle = new Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle(MyVehicle);
                    AutoCareInspection = AddVehicle?.AutoCareInspection;
                }

                MaxInsuranceDate = DateTime.Today;
                // The minimum uses DateTime.Now, so it keeps the time of day, while the maximum
                // and selected date use Today at midnight.
                MinInsuranceDate = DateTime.Now.AddYears(-10);
                SelectedInsuranceDate = DateTime.Today;

                // Only callers that pass the edit-menu key get the reload through
                // InitializeDataForEdit. Any other new navigation opens the page with both edit
                // flags off.
                if (parameters.ContainsKey(AppConstants.EditMyVehicleMenuPageViewModel))
                {
                    await InitializeDataForEdit();
                }
                else
                {
                    IsUserAllowedToEdit = false;
                    IsUserEditing = false;
                }
            }

            HideLoading();
        }

        /// <summary>
        /// DateTime.Now here includes the current time. InitializeDataForEdit replaces it only when
        /// the vehicle has an inspection image.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            ShowLoading();

            SelectedInsuranceDate = DateTime.Now;

            NavParams = parameters;    

            if(NavParams != null && NavParams.ContainsKey(AppConstants.VehicleCode))
            {
                string vehicleCode = parameters.GetValue<string>(AppConstants.VehicleCode);
             
                // The code is written into the current vehicle before the reload because
                // InitializeDataForEdit looks the vehicle up by MyVehicle.VehicleCode.
                MyVehicle.VehicleCode = vehicleCode;                
                AutoCareInspection.VehicleCode = vehicleCode;

                await InitializeDataForEdit();
            }

            HideLoading();
        }

        #endregion
    }
}
