/*
 * Backs the page where a vehicle's photos are added or edited. It keeps five photo slots: one
 * profile, two exterior and two interior. Each slot has a preview ImageSource, a captured
 * MediaFile and a validatable path string. On first navigation, OnNavigation reads the page mode,
 * loads the vehicle from navigation parameters or from the StateManager singleton, and fills the
 * slots from the stored image codes or image objects. Capturing, validating, opening specs and
 * saving edits are handed to handler classes that receive this view model. The AddVehicle and
 * MyVehicle models are kept paired by building whichever one is missing from the other.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.ViewModels.Prism;
using DryIoc;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands;
using Prism.Common;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleImagesPageViewModel :PageViewModel
    {
        #region -- Public Properties --

        #region ImageExteriorInterior

        /// <summary>
        /// These are internal rather than private, so other code in the same assembly, such as the
        /// command handlers given this view model, can reach the media, blob and vehicle services.
        /// </summary>
        internal readonly IMediaHelper MediaHelper;
        internal readonly IBlobService BlobService;
        internal readonly IVehicleService VehicleService;


        private int _formMode;
        private Models.AddVehicle.AddVehicle _addVehicle;
        private Models.MyVehicle.MyVehicle _vehicle;
        private ImageSource _profilePictureImage;
        private ImageSource _carExteriorImageA;
        private ImageSource _carExteriorImageB;
        private ImageSource _carInteriorImageA;
        private ImageSource _carInteriorImageB;

        /// <summary>
        /// These hold the raw captured files, one per slot, apart from the preview ImageSource
        /// properties. They are plain fields with no change notification, so writing them does not
        /// refresh the UI.
        /// </summary>
        internal MediaFile ProfilePictureStream;
        internal MediaFile CarExteriorStreamA;
        internal MediaFile CarExteriorStreamB;
        internal MediaFile CarInteriorStreamA;
        internal MediaFile CarInteriorStreamB;

        /// <summary>
        /// Holds an AddVehicleImagesPageMode value stored as an int. TrySetFormMode sets it, and
        /// OnNavigation casts it back to the enum for its switch.
        /// </summary>
        public int FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode , value);
        }

        public Models.AddVehicle.AddVehicle AddVehicle
        {
            get => _addVehicle;
            set => SetProperty(ref _addVehicle , value);
        }

        public ImageSource ProfilePictureImage
        {
            get => _profilePictureImage;
            set => SetProperty(ref _profilePictureImage , value);
        }

        public ImageSource CarExteriorImageA
        {
            get => _carExteriorImageA;
            set => SetProperty(ref _carExteriorImageA , value);
        }

        public ImageSource CarExteriorImageB
        {
            get => _carExteriorImageB;
            set => SetProperty(ref _carExteriorImageB , value);
        }

        public ImageSource CarInteriorImageA
        {
            get => _carInteriorImageA;
            set => SetProperty(ref _carInteriorImageA , value);
        }

        public ImageSource CarInteriorImageB
        {
            get => _carInteriorImageB;
            set => SetProperty(ref _carInteriorImageB , value);
        }

        #region -- Validations Properties --

        /// <summary>
        /// Each group has a shared path, and only the shared paths are checked by the Validate
        /// commands. The A and B paths track single slots, and on load slot A copies its value into
        /// the shared path.
        /// </summary>
        private ValidatableObject<string> _profileImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _exteriorImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _interiorImagePath = new ValidatableObject<string>();
        public ValidatableObject<string> ProfileImagePath 
        {
            get => _profileImagePath;
            set => SetProperty(ref _profileImagePath , value);
        }
        public ValidatableObject<string> ExteriorImagePath 
        {
            get => _exteriorImagePath;
            set => SetProperty(ref _exteriorImagePath , value);
        }

        /// <summary>
        /// This is an auto-property without SetProperty, so replacing the whole object raises no
        /// property-changed event from this view model.
        /// </summary>
        public ValidatableObject<string> ExteriorImageAPath { get; set; } = new ValidatableObject<string>();
        public ValidatableObject<string> ExteriorImageBPath { get; set; } = new ValidatableObject<string>();

        public ValidatableObject<string> InteriorImagePath 
        {
            get => _interiorImagePath;
            set => SetProperty(ref _interiorImagePath , value);
        }

        public ValidatableObject<string> InteriorImageAPath { get; set; } = new ValidatableObject<string>();
        public ValidatableObject<string> InteriorImageBPath { get; set; } = new ValidatableObject<string>();

        #endregion

        #endregion

        #region Edit

        public Models.MyVehicle.MyVehicle MyVehicle
        {
            get => _vehicle;
            set => SetProperty(ref _vehicle , value);
        }

        #endregion

        #region Res

        public bool IsPageSubmitted { get; set; }

        #endregion

        #endregion

        #region -- Commands --

        #region Navigation

        /// <summary>
        /// Each read of this property builds a new handler and command. The same holds for the
        /// other expression-bodied commands below.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        #endregion

        #region Back to home

        public DelegateCommand FinishLaterCommand { get; }
        public DelegateCommand OpenClickHereCommand { get; }

        #endregion

        #region Validations

        /// <summary>
        /// These are required checks on the shared paths. On load, only slot A feeds
        /// ExteriorImagePath and InteriorImagePath, so a group whose only image is in slot B leaves
        /// the shared path empty.
        /// </summary>
        public DelegateCommand ValidateProfileImageCommand =>
            new Core.FE.XAM.Validations.Commands.RequiredValidationCommand<string>(ProfileImagePath , AppResource.image);
        public DelegateCommand ValidateExteriorImageCommand =>
            new Core.FE.XAM.Validations.Commands.RequiredValidationCommand<string>(ExteriorImagePath , AppResource.image);
        public DelegateCommand ValidateInteriorImageCommand =>
            new Core.FE.XAM.Validations.Commands.RequiredValidationCommand<string>(InteriorImagePath , AppResource.image);

        #endregion

        #region Capture

        public DelegateCommand CaptureProfilePictureCommand =>
            new CaptureProfilePictureCommandHandler(this).Subscribe();
        /// <summary>
        /// The char 'A' or 'B' tells the handler which slot of the pair it targets.
        /// </summary>
        public DelegateCommand CaptureCarExteriorACommand =>
            new CaptureCarExteriorCommandHandler(this , 'A').Subscribe();
        public DelegateCommand CaptureCarExteriorBCommand =>
            new CaptureCarExteriorCommandHandler(this , 'B').Subscribe();
        public DelegateCommand CaptureCarInteriorACommand =>
            new CaptureCarInteriorCommandHandler(this , 'A').Subscribe();
        public DelegateCommand CaptureCarInteriorBCommand =>
            new CaptureCarInteriorCommandHandler(this , 'B').Subscribe();

        #endregion

        #region Navigation

        public DelegateCommand OpenVehicleSpecsCommand =>
            new OpenVehicleSpecsCommandHandler(this).Subscribe();

        #endregion

        #region -- Edit Commands --

        public DelegateCommand UpdateVehicleImagesCommand =>
            new EditVehicleImagesCommandHandler(this).Subscribe();

        #endregion

        #endregion

        #region Constructor


        /// <summary>
        /// Stores the services. FinishLaterCommand and OpenClickHereCommand are built once here and
        /// reused, unlike the expression-bodied commands, which are rebuilt on every read.
        /// </summary>
        public AddVehicleImagesPageViewModel(INavigationService navigationService,IVehicleService vehicleService,IPageDialogService pageDialogService, IBlobService blobService, IMediaHelper mediaHelper) : base(navigationService,pageDialogService)
        {
            MediaHelper = mediaHelper;
            VehicleService = vehicleService;
            BlobService = blobService;

            OpenClickHereCommand = new DelegateCommand(async () =>
            {
                await OpenClickHereLink();
            });

            FinishLaterCommand = new DelegateCommand(async () =>
            {
                await FinshLater();
            });
        }

        #endregion

        #region -- Back to home --

        private async Task OpenClickHereLink()
        {
           
        }

        /// <summary>
        /// The leading slash makes this an absolute Prism navigation, which replaces the navigation
        /// stack with a new NavigationPage rooted at the car owner home page.
        /// </summary>
        private async Task FinshLater()
        {
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }
       
        #endregion


        #region -- Private helpers --

        /// <summary>
        /// Edit mode reads image objects from MyVehicle.Images. ImageManager turns each object into
        /// a preview, and each object's ImageCode goes into the path fields. The work is
        /// synchronous and ends with a completed task.
        /// </summary>
        private Task InitializeDataForEdit()
        {
            // Reads MyVehicle.Images without the null-conditional checks used on the list branches
            // below.
            ProfilePictureImage = ImageManager.GetImageSource(MyVehicle.Images.ProfileImage);
            ProfileImagePath.Value = MyVehicle.Images.ProfileImage?.ImageCode;

            // The count test guards index 0, and a null first entry is skipped. For example, if
            // ExteriorImages holds one item, only slot A and ExteriorImagePath are set, and slot B
            // keeps its prior state.
            if (MyVehicle?.Images?.ExteriorImages?.Count >= 1 && MyVehicle.Images.ExteriorImages[0] != null)
            {
                CarExteriorImageA = ImageManager.GetImageSource(MyVehicle.Images.ExteriorImages[0]);
                ExteriorImagePath.Value = MyVehicle.Images.ExteriorImages[0].ImageCode;
                ExteriorImageAPath.Value = ExteriorImagePath.Value;
            }
            // Slot B fills only ExteriorImageBPath. The shared exterior path is left as slot A set
            // it.
            if (MyVehicle?.Images?.ExteriorImages?.Count >= 2 && MyVehicle.Images.ExteriorImages[1] != null)
            {
                CarExteriorImageB = ImageManager.GetImageSource(MyVehicle.Images.ExteriorImages[1]);
                ExteriorImageBPath.Value = MyVehicle.Images.ExteriorImages[1].ImageCode;
            }
                

            if (MyVehicle?.Images?.InteriorImages?.Count >= 1 && MyVehicle.Images.InteriorImages[0] != null)
            {
                CarInteriorImageA = ImageManager.GetImageSource(MyVehicle.Images.InteriorImages[0]);
                InteriorImagePath.Value = MyVehicle.Images.InteriorImages[0].ImageCode;
                InteriorImageAPath.Value = InteriorImagePath.Value;
            }
            if (MyVehicle?.Images?.InteriorImages?.Count >= 2 && MyVehicle.Images.InteriorImages[1] != null)
            {
                CarInteriorImageB = ImageManager.GetImageSource(MyVehicle.Images.InteriorImages[1]);
                InteriorImageBPath.Value = MyVehicle.Images.InteriorImages[1].ImageCode;
            }


            // Clears any loading indicator shown by the caller. This method does not call
            // ShowLoading itself.
            HideLoading();
            return Task.CompletedTask;
        }

        /// <summary>
        /// New mode reads plain code strings from AddVehicle.Images. The loading indicator is
        /// hidden in finally, so the early return below and any exception still hide it.
        /// </summary>
        private Task InitializeDataForNewEdit()
        {
            ShowLoading();

            try
            {
                #region Validations

                // With no images, which is the usual first visit, every slot and path stays empty.
                // The required checks then fail until a photo is captured.
                if (AddVehicle?.Images == null)
                    return Task.CompletedTask;

                #endregion

                #region Image

                if (!string.IsNullOrWhiteSpace(AddVehicle.Images.ProfileImageCode))
                {
                    ProfilePictureImage = ImageManager.GetImageSource(AddVehicle?.Images?.ProfileImageCode);
                    // The path gets the ImageSource's ToString() text, not the code itself. It is
                    // non-empty whenever an image loads, which is what the required check tests.
                    ProfileImagePath.Value = ProfilePictureImage.ToString();
                }

                if (AddVehicle.Images.ExteriorImagesCodes != null)
                {
                    // Blank or whitespace codes are skipped. For example, ExteriorImagesCodes ["",
                    // "x"] fills only slot B and leaves ExteriorImagePath empty.
                    if (AddVehicle.Images.ExteriorImagesCodes.Count >= 1 && !string.IsNullOrWhiteSpace(AddVehicle.Images.ExteriorImagesCodes[0]))
                    {
                        CarExteriorImageA = ImageManager.GetImageSource(AddVehicle.Images.ExteriorImagesCodes[0]);
                        ExteriorImagePath.Value = CarExteriorImageA.ToString();
                        ExteriorImageAPath.Value = ExteriorImagePath.Value;
                    }
                    
                    if (AddVehicle.Images.ExteriorImagesCodes.Count >= 2 && !string.IsNullOrWhiteSpace(AddVehicle.Images.ExteriorImagesCodes[1]))
                    {
                        CarExteriorImageB = ImageManager.GetImageSource(AddVehicle.Images.ExteriorImagesCodes[1]);
                        ExteriorImageBPath.Value = CarExteriorImageB.ToString();
                    }
                }
                
                // Interior codes follow the same rules as exterior: slot A also sets the shared
                // interior path, and slot B sets only its own.
                if (AddVehicle.Images.InteriorImagesCodes != null)
                {
                    if (AddVehicle.Images.InteriorImagesCodes.Count >= 1 && !string.IsNullOrWhiteSpace(AddVehicle.Images.InteriorImagesCodes[0]))
                    {
                        CarInteriorImageA = ImageManager.GetImageSource(AddVehicle.Images.InteriorImagesCodes[0]);
                        InteriorImagePath.Value = CarInteriorImageA.ToString();
                        InteriorImageAPath.Value = InteriorImagePath.Value;
                    }
                        

                    if (AddVehicle?.Images?.InteriorImagesCodes?.Count >= 2 && !string.IsNullOrWhiteSpace(AddVehicle.Images.InteriorImagesCodes[1]))
                    {
                        CarInteriorImageB = ImageManager.GetImageSource(AddVehicle.Images.InteriorImagesCodes[1]);
                        InteriorImageBPath.Value = CarInteriorImageB.ToString();
                    }
                }
                

                #endregion
            }
            finally
            {
                HideLoading();
            }

            return Task.CompletedTask;
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// A missing key means None, and in that case OnNavigation loads no vehicle and no images.
        /// </summary>
        private void TrySetFormMode(IParameters parameters)
        {
            if (parameters.ContainsKey("AddVehicleImagesPageMode"))
                FormMode = (int)(AddVehicleImagesPageMode) parameters["AddVehicleImagesPageMode"];
            else
                FormMode = (int)AddVehicleImagesPageMode.None;
        }

        /// <summary>
        /// Lookup order is the "Vehicle" parameter, then the StateManager item "AddVehicle", then a
        /// fresh instance. A MyVehicle is then built from the result, so both models are set in new
        /// mode.
        /// </summary>
        private void TrySetAddVehicle(IParameters parameters)
        {
            if (!parameters.TryGetValue<Models.AddVehicle.AddVehicle>("Vehicle", out var vehicle))
                vehicle = Singleton<StateManager>.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle ??
                          new Models.AddVehicle.AddVehicle();

            // This covers a "Vehicle" parameter whose stored value is null. In that case the ??
            // fallback above is skipped, and this line ensures AddVehicle is never null.
            if (vehicle == null)
                vehicle = new Models.AddVehicle.AddVehicle();

            AddVehicle = vehicle;
            MyVehicle = new Models.MyVehicle.MyVehicle(AddVehicle);
        }
        
        /// <summary>
        /// Edit mode tries the "Vehicle" parameter as a MyVehicle, then the StateManager item
        /// "MyVehicle". If both fail, it falls back to TrySetAddVehicle, which reads the same
        /// "Vehicle" key as an AddVehicle. Either way, both models end up set.
        /// </summary>
        private void TrySetMyVehicle(IParameters parameters)
        {
            if (!parameters.TryGetValue<Models.MyVehicle.MyVehicle>("Vehicle", out var vehicle))
                vehicle = Singleton<StateManager>.Instance.GetItem("MyVehicle") as Models.MyVehicle.MyVehicle;

            if (vehicle == null)
            {
                TrySetAddVehicle(parameters);
            }
            else
            {
                MyVehicle = vehicle;
                AddVehicle = new Models.AddVehicle.AddVehicle(MyVehicle);
            }
        }

        /// <summary>
        /// Loads data only for NavigationMode.New. Returning to this page by back navigation
        /// therefore keeps the slots and captured files as they were.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters , NavigationMode mode)
        {
            if (mode == NavigationMode.New)
            {
                TrySetFormMode(parameters);

                // The mode picks the loader: New uses code strings through
                // InitializeDataForNewEdit, and Edit uses image objects through
                // InitializeDataForEdit. An int that matches no enum member throws
                // ArgumentOutOfRangeException.
                switch ((AddVehicleImagesPageMode)FormMode)
                {
                    case AddVehicleImagesPageMode.None:
                        break;

                    case AddVehicleImagesPageMode.New:
                        TrySetAddVehicle(parameters);
                        await InitializeDataForNewEdit();
                        break;

                    case AddVehicleImagesPageMode.Edit:
                        TrySetMyVehicle(parameters);
                        await InitializeDataForEdit();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
        }

        #endregion
    }
}
