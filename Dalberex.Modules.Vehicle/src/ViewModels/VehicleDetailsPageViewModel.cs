/*
 * Drives a vehicle details page. It fetches the owner's vehicle from the vehicle service and fills
 * in catalog names and images for the vehicle's accessories and features. It also formats the
 * price and engine-size labels and derives a VehicleDetailsState from the license, inspection and
 * insurance verification statuses. OnNavigationFromPush looks the vehicle up by code, stores it
 * under "MyVehicle" in the shared StateManager singleton and then calls OnNavigation in New mode;
 * otherwise OnNavigation starts from that stored item itself. DetermineVehicleState reads Vehicle,
 * so it runs only after OnNavigation has rebuilt Vehicle, and its result and several seed objects
 * are written back to the StateManager for other pages. Most commands are created anew on each
 * property read, either directly or through handler classes constructed with this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Managers.Abstractions.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Specs;
using Dalberex.Common.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.ViewModels.Prism;
using Xamarin.Forms;
using MyVehicle = Dalberex.Modules.Vehicle.Models.MyVehicle.MyVehicle;
using Dalberex.Common.Models.Rating;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public class VehicleDetailsPageViewModel : PageViewModel
    {
        /// <summary>
        /// Number of reviews per page; CreateVehicleRatingCriteria divides the count of reviews
        /// already loaded by this value to pick the next page number.
        /// </summary>
        public const int PageSize = 4;

        /// <summary>
        /// Public field, so any holder of this view model, including the command handlers it
        /// constructs, can reach the service.
        /// </summary>
        public readonly IVehicleService VehicleService;
        private readonly IUserSettingsManager _userSettingsManager;
        public readonly IStorageManager StorageManager;
        /// <summary>
        /// Currency name read once in the constructor from the stored "Country" item; when no
        /// Country is stored it stays null and string.Format renders it as empty text in
        /// VehicleTripPreference.
        /// </summary>
        private readonly string _currency;
        private readonly ICultureManager _cultureManager;
        private readonly IConfigurationsManager _configurationsManager;
        
        /// <summary>
        /// Daily price label: the trip preference daily rate plus the maintenance daily fee,
        /// formatted with the currency and passed through NumbersHandler.ConvertToCurrentCulture in
        /// OnNavigation.
        /// </summary>
        private string _vehicleTripPreference;
        public string VehicleTripPreference
        {
            get => _vehicleTripPreference;
            set => SetProperty(ref _vehicleTripPreference, value);
        }

        /// <summary>
        /// Holds the engine-size label, not a direction flag: the Cc value and the unit, in
        /// reversed order when the current culture reads right to left.
        /// </summary>
        private string _rtl;
        public string RTL
        {
            get => _rtl;
            set => SetProperty(ref _rtl, value);
        }
        
        /// <summary>
        /// True only when the vehicle's accessory list is null; an empty but non-null list leaves
        /// it false.
        /// </summary>
        private bool _isAccessoriesEmpty;
        public bool IsAccessoriesEmpty
        {
            get => _isAccessoriesEmpty;
            set => SetProperty(ref _isAccessoriesEmpty, value);
        }
        
        /// <summary>
        /// True only when the vehicle's feature list is null; an empty but non-null list leaves it
        /// false.
        /// </summary>
        private bool _isFeaturesEmpty;
        public bool IsFeaturesEmpty
        {
            get => _isFeaturesEmpty;
            set => SetProperty(ref _isFeaturesEmpty, value);
        }

        private bool _isCarLicenseVerified;

        public bool IsCarLicenseVerified
        {
            get => _isCarLicenseVerified;
            set => SetProperty(ref _isCarLicenseVerified, value);
        }
        
        private string _statusText;
        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }

        /// <summary>
        /// Starts as an empty MyVehicle so bindings have an object before OnNavigation replaces it
        /// with a new MyVehicle built from VehicleDetails.
        /// </summary>
        private MyVehicle _vehicle = new MyVehicle();
        public MyVehicle Vehicle
        {
            get => _vehicle;
            set => SetProperty(ref _vehicle, value);
        }

        /// <summary>
        /// Starts at None; DetermineVehicleState overwrites it, and the license and insurance
        /// commands set it back to None once their navigation task completes.
        /// </summary>
        private VehicleDetailsState _vehicleState = VehicleDetailsState.None;
        public VehicleDetailsState VehicleState
        {
            get => _vehicleState;
            set => SetProperty(ref _vehicleState, value);
        }

        private int _vehicleLicenseState = -1;

        /// <summary>
        /// Rebuilt on every DetermineVehicleState call from the current Vehicle, bundling the
        /// verification statuses with the commands the page uses to act on them.
        /// </summary>
        private VehicleStateManager _vehicleStateManager;
        public VehicleStateManager VehicleStateManager
        {
            get => _vehicleStateManager;
            set => SetProperty(ref _vehicleStateManager, value);
        }
        
        private int? _userRole;
        public int? UserRole
        {
            get => _userRole;
            set => SetProperty(ref _userRole, value);
        }

        /// <summary>
        /// OnNavigation first sets a generic progress message; DetermineVehicleState replaces it
        /// only in the branches that assign their own text, so every other state keeps the progress
        /// message.
        /// </summary>
        private string _carStateMessage;

        public string CarStateMessage
        {
            get => _carStateMessage;
            set => SetProperty(ref _carStateMessage, value);
        }

        /// <summary>
        /// Accessory and feature catalogs, loaded only when OnNavigation runs in New mode and
        /// reused to fill names and images on later navigations.
        /// </summary>
        private List<BaseAccessory> _accessories;
        private List<Feature> _features;
        private int _position;

        private List<ImageSource> _imageSourcesPhotos;

        private List<ImageSource> ImageSourcesPhotos
        {
            get => _imageSourcesPhotos;
            set => SetProperty(ref _imageSourcesPhotos, value);
        }

        /// <summary>
        /// Set by the carousel selection handler attached in OnNavigation and read by
        /// ViewItemsDetailsCommand, which that handler then runs.
        /// </summary>
        private ImageSource CurrentSelectedImageSource { get; set; }

        public ImagePreview ImagePreview;

        public MediaFile CarPhotoStream;

        private string _reviewsCount;
        public string ReviewsCount
        {
            get => _reviewsCount;
            set => SetProperty(ref _reviewsCount, value);
        }

        public int Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        private ImageSource _uri;
        public ImageSource Uri
        {
            get => _uri;
            set => SetProperty(ref _uri, value);
        }
        private bool _isLoadingMore;
        private bool _hideLoadMore;

        /// <summary>
        /// Shows the loading indicator before going back; the navigation task is not awaited, so
        /// the command returns as soon as navigation starts.
        /// </summary>
        public DelegateCommand GoBack => new DelegateCommand(() =>
        {
            ShowLoading();
            NavigationService.GoBackAsync();
        });

        /// <summary>
        /// Read from configuration on every access; a null value is handled as optional both by the
        /// ?? true default and by the explicit null check in DetermineVehicleState.
        /// </summary>
        public bool? IsAlredorInspectionOptional => _configurationsManager.Configurations.Vehicle.AutoCareInspectionOptional;

        /// <summary>
        /// Wraps the selected carousel image in an ImagePreview with editing turned off and opens
        /// the preview page with it as the "ImagePreview" parameter.
        /// </summary>
        public DelegateCommand ViewItemsDetailsCommand => new DelegateCommand(async () => 
        {
            Uri = CurrentSelectedImageSource;
            ImagePreview = new ImagePreview()
            {
                Image = Uri,
                Stream = CarPhotoStream,
                EnableEdit = false
            };
            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters()
            {
                {"ImagePreview", ImagePreview}
            });
        });


        /// <summary>
        /// These properties construct a new handler on every read and return whatever its Subscribe
        /// call gives back, so separate reads are not guaranteed to share one command.
        /// </summary>
        public DelegateCommand NavigateToAvailablityCommand => new NavigateToAvailablityCommandHandler(this).Subscribe();

        public DelegateCommand PublishCarCommand => new PublishVehicleCommandHandler(this).Subscribe();

        public DelegateCommand UnPublishCarCommand => new UnPublishVehicleCommandHandler(this).Subscribe();

        public DelegateCommand OpenEditPageCommand => new OpenEditPageCommandHandler(this).Subscribe();

        public DelegateCommand DeleteVehicleCommand => new DeleteVehicleCommandHandler(this).Subscribe();
        
        /// <summary>
        /// Both branches open the same inspection page and differ only in the single parameter key:
        /// PendingResults sends "VehicleDetailsPageViewModel", any other status sends
        /// "EditMyVehicleMenuPageViewModel". The status is read from VehicleDetails, not from
        /// Vehicle.
        /// </summary>
        public DelegateCommand UploadResultsCommand => new DelegateCommand(async () =>
            {
                if (VehicleDetails.AutoCareInspection.VerificationStatus != VerificationStatus.PendingResults)
                {
                    await NavigationService.NavigateAsync("Vehicle_AutoCareInspection", new NavigationParameters()
                    {
                        {"EditMyVehicleMenuPageViewModel", "EditMyVehicleMenuPageViewModel"}
                    });
                }
                else
                {
                    await NavigationService.NavigateAsync("Vehicle_AutoCareInspection", new NavigationParameters()
                    {
                        {"VehicleDetailsPageViewModel", "VehicleDetailsPageViewModel"}
                    });
                }
            }
        );
        

        /// <summary>
        /// Built with a true flag; OnNavigation runs it once each time a vehicle is found, to fetch
        /// the next page of reviews.
        /// </summary>
        public DelegateCommand LoadMoreReviewsCommand =>
            new LoadMoreReviewsCommandHandler(this, true).Subscribe();


        private List<VehicleRatesAndReviews> _vehicleRatingsAndReviews = new List<VehicleRatesAndReviews>();

        public List<VehicleRatesAndReviews> VehicleRates { get; set; } = new List<VehicleRatesAndReviews>();

        private int _countReviews;

        public int CountReviews
        {
            get => _countReviews;
            set => SetProperty(ref _countReviews, value);
        }

        private float _vehicleRate;
        private bool _isEditCarsOverlayVisible;
        private bool _isEditButtonHighlighted;
        private Models.MyVehicle.MyVehicle _vehicleDetails;

        public Models.MyVehicle.MyVehicle VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }

        public List<VehicleRatesAndReviews> VehicleRatingsAndReviews
        {
            get => _vehicleRatingsAndReviews;
            set => SetProperty(ref _vehicleRatingsAndReviews, value);
        }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            set => SetProperty(ref _isLoadingMore, value);
        }

        public bool HideLoadMore
        {
            get => _hideLoadMore;
            set => SetProperty(ref _hideLoadMore, value);
        }

        public bool IsEditCarsOverlayVisible
        {
            get => _isEditCarsOverlayVisible;
            set => SetProperty(ref _isEditCarsOverlayVisible, value);
        }

        public bool IsEditButtonHighlighted
        {
            get => _isEditButtonHighlighted;
            set => SetProperty(ref _isEditButtonHighlighted, value);
        }

        public float VehicleRate
        {
            get => _vehicleRate;
            set => SetProperty(ref _vehicleRate, value);
        }

        /// <summary>
        /// Opens the license page in Edit mode with VehicleDetails; once the awaited navigation
        /// task finishes, VehicleState is set back to None.
        /// </summary>
        public DelegateCommand OpenLicenseCommand => new DelegateCommand(async () =>
        {
            await NavigationService.NavigateAsync("Vehicle_AddVehicleLicense", new NavigationParameters
            {
                {"AddVehicleLicensePageMode", AddVehicleLicensePageMode.Edit},
                {"Vehicle", VehicleDetails}
            });
            VehicleState = VehicleDetailsState.None;
        });

        /// <summary>
        /// Opens the insurance package page in Edit mode with VehicleDetails, then sets
        /// VehicleState back to None after the awaited navigation.
        /// </summary>
        public DelegateCommand OpenInsuranceCommand => new DelegateCommand(async () =>
        {
            await NavigationService.NavigateAsync("Vehicle_InsurancePackageChoice", new NavigationParameters
            {
                {"InsurancePackageChoicePageMode", InsurancePackageChoicePageMode.Edit},
                {"Vehicle", VehicleDetails}
            });
            VehicleState = VehicleDetailsState.None;
        });

        private DelegateCommand _dismissEditCarsOverlayCommand;

        /// <summary>
        /// Unlike the other commands, this one is cached in a field, so every read returns the same
        /// instance.
        /// </summary>
        public DelegateCommand DismissEditCarsOverlayCommand =>
            _dismissEditCarsOverlayCommand ??= new DelegateCommand(DismissEditCarsOverlay);

        /// <summary>
        /// Set by OnNavigationFromPush after it has fetched and stored the vehicle, so the
        /// OnNavigation call it makes skips a second lookup from the "MyVehicle" item.
        /// </summary>
        internal bool HasCheckedRemoteVehicle;

        public VehicleDetailsPageViewModel(ISessionManager sessionManager, IUserSettingsManager userSettingsManager, IStorageManager storageManager, IVehicleService vehicleService, INavigationService navigationService, IPageDialogService pageDialogService, ICultureManager cultureManager, IConfigurationsManager configurationsManager) : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            _cultureManager = cultureManager;
            _configurationsManager = configurationsManager;
            _userSettingsManager = userSettingsManager;
            StorageManager = storageManager;
            // The "Country" item from the shared StateManager singleton supplies the currency; a
            // missing item or a non-Country value leaves _currency null.
            var country = (Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("Country")) as Country;
            _currency = country?.CurrencyName;
        }

        /// <summary>
        /// Synchronous despite the Task return. It dereferences Vehicle.License and
        /// Vehicle.AutoCareInspection without null checks, while InsuranceDocument may be null. The
        /// state is chosen in three passes: a license-by-inspection switch, then an insurance check
        /// that can override it, then the edit-highlight flag.
        /// </summary>
        public Task DetermineVehicleState()
        {
            // The license status is cast to LicenseVerification; a missing insurance document
            // counts as NotSubmitted, and a null optional-inspection setting counts as optional.
            VehicleStateManager = new VehicleStateManager
            {
                LicenseVerification = (LicenseVerification)Vehicle.License.VerificationStatus,
                AlredorInspection = Vehicle.AutoCareInspection.VerificationStatus,
                InsuranceVerification = Vehicle.InsuranceDocument?.VerificationStatus ?? InsuranceVerification.NotSubmitted,
                IsAlredorOptional = IsAlredorInspectionOptional ?? true,
                IsPublished = Vehicle.IsPublished,
                IsTripPreferencesSubmitted = Vehicle.TripPreferences != null,
                VehicleMakeAndModel = Vehicle.VehicleMakeAndModel,
                LicenseCommand = OpenLicenseCommand,
                AlredorCommand = UploadResultsCommand,
                InsuranceCommand = OpenInsuranceCommand,
                EditPageCommand = OpenEditPageCommand,
                PublishCarCommand = PublishCarCommand
            };
            // The outer switch is on the license status and the inner one on the inspection
            // status; any status not listed in a case leaves VehicleState at its previous value.
            switch (Vehicle.License.VerificationStatus)
            {
                // A license pending results gives PendingLicense whatever the inspection status
                // is.
                case Common.Enums.VerificationStatus.PendingResults:
                    VehicleState = VehicleDetailsState.PendingLicense;
                    break;
                // Example: license Verified and inspection Requested gives
                // PendingLicenseAndPendingAlredorInspection; Rejected gives
                // PendingLicenseAndRejectedAlredorInspection, and Expired gives
                // ExpiredAutoCareInspection.
                case Common.Enums.VerificationStatus.Verified:
                    switch (Vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case Common.Enums.VerificationStatus.PendingResults:
                            VehicleState = VehicleDetailsState.PendingLicense;
                            break;
                        case Common.Enums.VerificationStatus.Requested:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Assigned:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case Common.Enums.VerificationStatus.Initial:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                    }

                    break;
                // The Requested license branch is the one that assigns the VerifiedLicense states
                // and the congratulation messages.
                case Common.Enums.VerificationStatus.Requested:
                    switch (Vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case Common.Enums.VerificationStatus.PendingResults:
                            // Null counts as optional here, matching the ?? true default above.
                            // Example: a null or true setting with PendingResults gives
                            // VerifiedLicense and the details-verified message; false with trip
                            // preferences and a published vehicle gives the Published variant
                            // instead.
                            if (IsAlredorInspectionOptional == null || IsAlredorInspectionOptional == true)
                            {
                                VehicleState = VehicleDetailsState.VerifiedLicense;
                                CarStateMessage = string.Format(AppResource.congratsYourCarDetailsHasBeenVerified,
                                    Vehicle.VehicleMakeAndModel);
                            }
                            else if(Vehicle.TripPreferences != null)
                            {
                                if (Vehicle.IsPublished)
                                {
                                    VehicleState = VehicleDetailsState
                                        .VerifiedLicenseSkippedAlredorAndSubmittedTripPreferenceAndPublished;
                                }
                                else
                                {
                                    VehicleState = VehicleDetailsState
                                        .VerifiedLicenseSkippedAlredorAndSubmittedTripPreference;
                                }
                            }
                            else
                            {
                                VehicleState = VehicleDetailsState.VerifiedLicenseSkippedAlredor;
                                CarStateMessage = string.Format(AppResource.congratsYourCarHasBeenVerified,
                                    Vehicle.VehicleMakeAndModel);
                            }
                            break;
                        case Common.Enums.VerificationStatus.Requested:
                            VehicleState = VehicleDetailsState.VerifiedLicenseAndPendingAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Assigned:
                            // With the inspection Assigned, submitted trip preferences decide the
                            // state: published gives
                            // SubmittedTripPreferenceAndSubmittedAvailability, unpublished gives
                            // SubmittedTripPreference, and none gives the verified state with its
                            // message.
                            if (Vehicle.TripPreferences != null)
                            {
                                if (Vehicle.IsPublished)
                                {
                                    VehicleState = VehicleDetailsState.SubmittedTripPreferenceAndSubmittedAvailability;
                                }
                                else
                                {
                                    VehicleState = VehicleDetailsState.SubmittedTripPreference;
                                }
                            }
                            else
                            {
                                VehicleState = VehicleDetailsState.VerifiedLicenseAndVerifiedAlredorInspection;
                                CarStateMessage = string.Format(AppResource.congratsYourCarHasBeenVerified,
                                    Vehicle.VehicleMakeAndModel);
                            }
                            break;
                        case Common.Enums.VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.VerifiedLicenseAndRejectedAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case Common.Enums.VerificationStatus.Initial:
                            VehicleState = VehicleDetailsState.VerifiedLicenseAndPendingAlredorInspection;
                            break;
                    }

                    break;
                // With a Rejected license, every inspection status except Expired also sets the
                // resubmit message; Expired keeps whatever message was there before.
                case Common.Enums.VerificationStatus.Rejected:
                    switch (Vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case Common.Enums.VerificationStatus.PendingResults:
                            VehicleState = VehicleDetailsState.RejectedLicense;
                            CarStateMessage = AppResource.rejectedLicenseResubmitDetails;
                            break;
                        case Common.Enums.VerificationStatus.Requested:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection;
                            CarStateMessage = AppResource.rejectedLicenseResubmitDetails;
                            break;
                        case Common.Enums.VerificationStatus.Assigned:
                            VehicleState = VehicleDetailsState.RejectedLicense;
                            CarStateMessage = AppResource.rejectedLicenseResubmitDetails;
                            break;
                        case Common.Enums.VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndRejectedAlredorInspection;
                            CarStateMessage = AppResource.rejectedLicenseResubmitDetails;
                            break;
                        case Common.Enums.VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case Common.Enums.VerificationStatus.Initial:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection;
                            CarStateMessage = AppResource.rejectedLicenseResubmitDetails;
                            break;
                    }

                    break;
                // With an Expired license, only an Expired inspection gives the combined state;
                // the other five listed statuses give ExpiredLicense.
                case Common.Enums.VerificationStatus.Expired:
                    switch (Vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case Common.Enums.VerificationStatus.PendingResults:
                        case Common.Enums.VerificationStatus.Requested:
                        case Common.Enums.VerificationStatus.Assigned:
                        case Common.Enums.VerificationStatus.Rejected:
                        case Common.Enums.VerificationStatus.Initial:
                            VehicleState = VehicleDetailsState.ExpiredLicense;
                            break;
                        case Common.Enums.VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredLicenseAutoCareInspection;
                            break;
                    }

                    break;
                // An Initial license maps each inspection status the same way the Verified license
                // branch does.
                case Common.Enums.VerificationStatus.Initial:
                    switch (Vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case Common.Enums.VerificationStatus.PendingResults:
                            VehicleState = VehicleDetailsState.PendingLicense;
                            break;
                        case Common.Enums.VerificationStatus.Requested:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Assigned:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection;
                            break;
                        case Common.Enums.VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case Common.Enums.VerificationStatus.Initial:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                    }

                    break;
            }

            // Runs after the switch and overrides its result: Requested or Submitted gives
            // PendingInsurance, Expired gives ExpiredInsurance, and Rejected gives
            // RejectedInsurance. Because && binds tighter than ||, each half of the first test
            // carries its own null check; a null document or any other status keeps the earlier
            // state.
            if (Vehicle.InsuranceDocument != null && Vehicle.InsuranceDocument.VerificationStatus == InsuranceVerification.Requested ||
                                            Vehicle.InsuranceDocument != null && Vehicle.InsuranceDocument.VerificationStatus == InsuranceVerification.Submitted)
            {
                VehicleState = VehicleDetailsState.PendingInsurance;
            }
            else if (Vehicle.InsuranceDocument != null && Vehicle.InsuranceDocument.VerificationStatus == InsuranceVerification.Expired)
            {
                VehicleState = VehicleDetailsState.ExpiredInsurance;
            }
            else if (Vehicle.InsuranceDocument != null && Vehicle.InsuranceDocument.VerificationStatus == InsuranceVerification.Rejected)
            {
                VehicleState = VehicleDetailsState.RejectedInsurance;
            }

            // Publishes the final state under "VehicleState" in the shared StateManager, after the
            // insurance override has been applied.
            Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("VehicleState", VehicleState);

            // Only sets the flag to true, never back to false, so a highlight raised once stays on
            // even if a later call lands on a state outside this list.
            if (VehicleState == VehicleDetailsState.RejectedLicense ||
                VehicleState == VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection ||
                VehicleState == VehicleDetailsState.RejectedLicenseAndRejectedAlredorInspection ||
                VehicleState == VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection ||
                VehicleState == VehicleDetailsState.VerifiedLicenseAndRejectedAlredorInspection ||
                VehicleState == VehicleDetailsState.ExpiredLicense ||
                VehicleState == VehicleDetailsState.ExpiredAutoCareInspection ||
                VehicleState == VehicleDetailsState.ExpiredLicenseAutoCareInspection ||
                VehicleState == VehicleDetailsState.ExpiredInsurance ||
                VehicleState == VehicleDetailsState.RejectedInsurance
                )
            {
                IsEditButtonHighlighted = true;
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Pages are 1-based. Example with PageSize 4: a count of 0 gives page 1, a count of 4
        /// gives page 2, and a count of 6 also gives page 2, because integer division rounds down.
        /// </summary>
        private VehicleRatingCriteria CreateVehicleRatingCriteria(int currentCount)
        {
            var criteria = new VehicleRatingCriteria
            {
                Pagination = new Pagination
                {
                    PageSize = PageSize,
                    PageNumber = (currentCount / PageSize) + 1
                },
                VehicleCode = Vehicle.VehicleCode
            };

            return criteria;
        }

        /// <summary>
        /// The stored flag is only ever written as true, by DismissEditCarsOverlay, so a null
        /// (never stored) or false value lets the overlay appear. The excluded states are the
        /// highlight list from DetermineVehicleState without the two insurance states, so
        /// ExpiredInsurance and RejectedInsurance still allow the overlay.
        /// </summary>
        public async Task<bool> IsEditCarsOverlayShouldAppear()
        {
            var showEditCarsOverlayPrev = await StorageManager.GetItemAsync<bool?>(
                "IsVehicleDetailsPageEditCarsOverlayShowPrev", true);
            return showEditCarsOverlayPrev != true &&
                   VehicleState != VehicleDetailsState.RejectedLicense &&
                   VehicleState != VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection &&
                   VehicleState != VehicleDetailsState.RejectedLicenseAndRejectedAlredorInspection &&
                   VehicleState != VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection &&
                   VehicleState != VehicleDetailsState.VerifiedLicenseAndRejectedAlredorInspection &&
                   VehicleState != VehicleDetailsState.ExpiredLicense &&
                   VehicleState != VehicleDetailsState.ExpiredAutoCareInspection &&
                   VehicleState != VehicleDetailsState.ExpiredLicenseAutoCareInspection;
        }

        /// <summary>
        /// Hides the overlay and persists true under the key IsEditCarsOverlayShouldAppear reads,
        /// so later visits do not show it again; the storage task is not awaited.
        /// </summary>
        private void DismissEditCarsOverlay()
        {
            IsEditCarsOverlayVisible = false;
            StorageManager.SetItemAsync("IsVehicleDetailsPageEditCarsOverlayShowPrev", (bool?) true, true);
        }

        /// <summary>
        /// Order matters: the vehicle is resolved first, the catalogs are loaded in New mode, and
        /// then the labels, Vehicle, reviews and state are derived from VehicleDetails. The overlay
        /// check comes last because it depends on VehicleState.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();
            if (!HasCheckedRemoteVehicle)
            {
                // Starts from the stored "MyVehicle" item, or an empty MyVehicle when none is
                // stored, and keeps only its code. It then takes the first freshly fetched vehicle
                // with that code, and if none matches VehicleDetails becomes null and the whole
                // body below is skipped.
                VehicleDetails = Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("MyVehicle") as Models.MyVehicle.MyVehicle ?? new Models.MyVehicle.MyVehicle();
                var vehicles = await VehicleService.GetMyVehicles();
                VehicleDetails = vehicles.Data.FirstOrDefault(v => v.VehicleCode == VehicleDetails.VehicleCode);
            }

            // User role and spec catalogs load only on New navigation; other modes reuse the
            // catalogs from the first load.
            if (mode == NavigationMode.New)
            {
                var settings = await _userSettingsManager.GetSettings();
                UserRole = (int)settings.UserRole;

                var specs = await VehicleService.GetVehicleSpecs();

                _accessories = specs.Data.Accessories;
                // Flattens every feature group into one list and drops null entries, so lookups by
                // FeatureCode need not check for null items.
                _features = specs.Data.FeatureGroups.SelectMany(c => c.Features.Where(o => o != null)).ToList();
            }
            var vehicleDetails = VehicleDetails;
            if (vehicleDetails != null)
            {
                // Example: a DailyRate of 100 and MaintenanceDailyFees of 20 are summed to 120
                // before being formatted with the currency through the per-day resource string.
                VehicleTripPreference =
                    NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyPerDayNoDecimals, _currency, (vehicleDetails.TripPreferences.DailyRate + vehicleDetails.TripPreferences.MaintenanceDailyFees)));
                // Example: with Cc 1600, a left-to-right culture puts the number first and then
                // the unit text, and a right-to-left culture puts the unit text first.
                RTL = !_cultureManager.CurrentCulture.TextInfo.IsRightToLeft
                    ? string.Format("{0} {1}", vehicleDetails.Cc, AppResource.cc)
                    : string.Format("{0} {1}", AppResource.cc, vehicleDetails.Cc);

                if (vehicleDetails.Accessories != null)
                {
                    foreach (var item in vehicleDetails.Accessories)
                    {
                        // Accessories are matched to the catalog by code; an accessory with no
                        // catalog entry has its Name and Image set to null.
                        var t = _accessories.FirstOrDefault(a => a.AccessoryCode == item.AccessoryCode);
                        item.Name = t?.Name;
                        item.Image = t?.Image;
                    }
                    IsAccessoriesEmpty = false;
                }
                else
                {
                    IsAccessoriesEmpty = true;
                }
                if (vehicleDetails.Features != null)
                {
                    foreach (var item in vehicleDetails.Features)
                    {
                        // Features are matched the same way against the flattened feature list, so
                        // an unknown code also clears Name and Image.
                        var t = _features.FirstOrDefault(a => a.FeatureCode == item.FeatureCode);
                        item.Name = t?.Name;
                        item.Image = t?.Image;
                    }
                    IsFeaturesEmpty = false;
                }
                else
                {
                    IsFeaturesEmpty = true;
                }

                // A new Vehicle is built on each navigation, so the carousel handler is attached
                // to that new instance; a selection stores the image and opens the preview at
                // once.
                Vehicle = new MyVehicle(vehicleDetails);
                Vehicle.SelectedCarouselImage += (s, e) =>
                {
                    CurrentSelectedImageSource = e;
                    ViewItemsDetailsCommand.Execute();
                };

                VehicleRate = MathUtilities.Ceiling(Vehicle.VehicleRatingAverage, 5.0f);

                // Runs after Vehicle is replaced, so the review request uses the current vehicle.
                LoadMoreReviewsCommand.Execute();

                // Default progress text, set before DetermineVehicleState so that the branches
                // which assign no message leave it in place.
                CarStateMessage = string.Format(AppResource.processOfCar, Vehicle.VehicleMakeAndModelAndManufactureYear);
                await DetermineVehicleState();

                // Seeds the shared state for other flows: a schedule object, an inspection object
                // holding only the vehicle code, and an AddVehicle built from the same details.
                Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("AddSchedule", new Models.MyVehicle.AddSchedule
                {
                    CustomSchedulePeriods = vehicleDetails.Schedule.CustomSchedulePeriods,
                    ScheduleType = vehicleDetails.Schedule.ScheduleType,
                    VehicleCode = vehicleDetails.VehicleCode
                });
                Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("AutoCareInspection", new Models.AddVehicle.AutoCareInspection
                {
                    VehicleCode = vehicleDetails.VehicleCode
                });
                Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("AddVehicle", new Models.AddVehicle.AddVehicle(vehicleDetails));
            }
            
            // The loading indicator is hidden before the overlay check. When no vehicle was found,
            // the check still runs against the VehicleState left from earlier.
            HideLoading();
            var editCarsOverlayShouldAppear = await IsEditCarsOverlayShouldAppear();
            if (editCarsOverlayShouldAppear)
                IsEditCarsOverlayVisible = true;
        }
        
        /// <summary>
        /// Does the lookup only when a VehicleCode parameter is present; without one, nothing is
        /// loaded here.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            ShowLoading();
            if (parameters?.ContainsKey("VehicleCode") == true)
            {
                var vehicleCode = parameters.GetValue<string>("VehicleCode");
                var vehicles = await VehicleService.GetMyVehicles();
                HasCheckedRemoteVehicle = true;
                // Matches with VehicleCode.Equals on each fetched vehicle, so the result is null
                // when no code matches.
                VehicleDetails = vehicles.Data.FirstOrDefault(v => v.VehicleCode.Equals(vehicleCode));
                // Stores the result under "MyVehicle" for other readers, then calls OnNavigation
                // in New mode with empty parameters so the user role and catalogs load as well;
                // HasCheckedRemoteVehicle, set above, makes that call skip a second fetch.
                Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("MyVehicle", VehicleDetails);
                await OnNavigation(new NavigationParameters(), NavigationMode.New);
            }
        }
    }
}
