/*
 * Builds the state behind a menu page for editing one of the user's vehicles. The vehicle is read
 * from the shared StateManager singleton or reloaded from IVehicleService, and derived models are
 * written back under string keys for the edit subpages. A verification state is worked out from
 * the license and inspection statuses, and completion flags are set for each section. The view
 * model also fetches a price range and picks an insurance status. Navigation entry points choose
 * whether to load, reload or skip loading, based on the AddVehicleMode parameter and the
 * navigation mode.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.ViewModels.Commands;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle
{
    /// <summary>
    /// Each Open…Command and Show…Command hands this instance to its handler. The handlers can then
    /// read the loaded vehicle, the services and the CanExecute flag.
    /// </summary>
    public sealed class EditMyVehicleMenuPageViewModel : PageViewModel
    {
        /// <summary>
        /// Internal so the command handlers built below can reach the services through the view
        /// model they receive.
        /// </summary>
        internal readonly IVehicleService VehicleService;
        internal readonly ITripService TripService;
        private string _makeModelYear;

        /// <summary>
        /// Nullable: it stays null until DetermineVehicleState finds a matching case. Some status
        /// combinations, such as an expired license, leave it unchanged.
        /// </summary>
        private VehicleDetailsState? _vehicleState;

        /// <summary>
        /// Holds a VerificationStatus cast to int, either derived from the price range or copied
        /// from the insurance document.
        /// </summary>
        private int _insuranceVerificationStatus;

        private MyVehicle _vehicle;

        private bool _insuranceVerified;

        private bool _canShowPrice;

        private DeliveryRange _selectedDeliveryRange;

        private AddVehicleMode _screenMode;

        /// <summary>
        /// These completion flags are recomputed from MyVehicle on every UpdateVehicleData call.
        /// Only delivery submission is never set there.
        /// </summary>
        private bool _isCarDetailsApproved;
        private bool _isCarDeliverySubmitted;
        private bool _isCarPhotosApproved;
        private bool _isPricingApproved;
        private bool _isCarFeaturesApproved;
        private bool _isPersonalInsurance;

        /// <summary>
        /// Defaults to true, so nothing is loaded until an AddVehicleMode parameter selects a
        /// non-add mode.
        /// </summary>
        private bool _isNewMode = true;

        private string _insuranceLabel = AppResource.insuranceHeader;

        private readonly IConfigurationsManager _configurationsManager;

        /// <summary>
        /// Holds the last price range returned by the service. SetInsuranceVerificationStatus reads
        /// it to decide between Verified and NotSubmitted.
        /// </summary>
        private PriceRange _priceRange;

        /// <summary>
        /// Each read builds a new NavigationCommandHandler over the current NavigationService and
        /// returns its GoBack command.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public bool IsPersonalInsurance
        {
            get => _isPersonalInsurance;
            set => SetProperty(ref _isPersonalInsurance, value);
        }

        public bool IsCarDetailsApproved
        {
            get => _isCarDetailsApproved;
            set => SetProperty(ref _isCarDetailsApproved, value);
        }

        public bool IsCarDeliverySubmitted
        {
            get => _isCarDeliverySubmitted;
            set => SetProperty(ref _isCarDeliverySubmitted, value);
        }

        public bool IsCarPhotosApproved
        {
            get => _isCarPhotosApproved;
            set => SetProperty(ref _isCarPhotosApproved, value);
        }

        public bool IsPricingApproved
        {
            get => _isPricingApproved;
            set => SetProperty(ref _isPricingApproved, value);
        }

        public bool IsCarFeaturesApproved
        {
            get => _isCarFeaturesApproved;
            set => SetProperty(ref _isCarFeaturesApproved, value);
        }

        public AddVehicleMode ScreenMode
        {
            get => _screenMode;
            set => SetProperty(ref _screenMode, value);
        }

        public bool IsNewMode
        {
            get => _isNewMode;
            set => SetProperty(ref _isNewMode, value);
        }

        public string InsuranceLabel
        {
            get => _insuranceLabel;
            set => SetProperty(ref _insuranceLabel, value);
        }

        public bool CanShowPrice
        {
            get => _canShowPrice;
            set => SetProperty(ref _canShowPrice, value);
        }

        public DelegateCommand VideoTutorialPressed { get; }


        public DeliveryRange SelectedDeliveryRange
        {
            get => _selectedDeliveryRange;
            set => SetProperty(ref _selectedDeliveryRange, value);
        }


        public string MakeModelYear
        {
            get => _makeModelYear;
            set => SetProperty(ref _makeModelYear, value);
        }


        public MyVehicle MyVehicle
        {
            get => _vehicle;
            set => SetProperty(ref _vehicle, value);
        }


        public bool InsuranceVerified
        {
            get => _insuranceVerified;
            set => SetProperty(ref _insuranceVerified, value);
        }

        public VehicleDetailsState? VehicleState
        {
            get => _vehicleState;
            set => SetProperty(ref _vehicleState, value);
        }

        public int InsuranceVerificationStatus
        {
            get => _insuranceVerificationStatus;
            set => SetProperty(ref _insuranceVerificationStatus, value);
        }

        /// <summary>
        /// Null when the configuration does not set the value. Callers compare it against true, so
        /// null behaves like "not optional".
        /// </summary>
        public bool? IsAlredorInspectionOptional =>
            _configurationsManager.Configurations.Vehicle.AutoCareInspectionOptional;

        /// <summary>
        /// Because these properties are expression-bodied, every read constructs a fresh
        /// OpenVehicleForEditCommandHandler for this view model and the named EditVehiclePage, then
        /// returns its subscribed command.
        /// </summary>
        public DelegateCommand OpenCarDetailsPageCommand =>
            new OpenVehicleForEditCommandHandler(this, EditVehiclePage.VehicleInfo)
                .Subscribe();

        public DelegateCommand OpenPhotoPageCommand =>
            new OpenVehicleForEditCommandHandler(this, EditVehiclePage.VehicleImages)
                .Subscribe();

        public DelegateCommand OpenDescriptionPageCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.VehicleSpecs).Subscribe();

        public DelegateCommand OpenLicensePageCommand =>
            new OpenVehicleForEditCommandHandler(this, EditVehiclePage.VehicleLicense).Subscribe();

        public DelegateCommand OpenInspectionPageCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.VehicleAutoCareInspection).Subscribe();

        public DelegateCommand OpenPricingPageCommand =>
            new OpenVehicleForEditCommandHandler(this, EditVehiclePage.VehiclePricing).Subscribe();

        public DelegateCommand OpenPreferencesPageCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.VehiclePreferences).Subscribe();

        public DelegateCommand OpenAvailabilityPageCommand =>
            new OpenVehicleForEditCommandHandler(this, EditVehiclePage.VehicleCalendar)
                .Subscribe();

        public DelegateCommand OpenVehicleInsuranceCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.VehicleInsurance).Subscribe();

        public DelegateCommand OpenTripHistoryPageCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.TripHistory).Subscribe();

        public DelegateCommand OpenCarDeliveryCommand => new OpenVehicleForEditCommandHandler(this,
            EditVehiclePage.VehicleDelivery).Subscribe();

        /// <summary>
        /// The help commands follow the same pattern, pairing this view model with an
        /// EditVehiclePageHelp topic.
        /// </summary>
        public DelegateCommand ShowPricingHelpCommand =>
            new ShowHelpCommandHandler(this, EditVehiclePageHelp.Pricing)
                .Subscribe();

        public DelegateCommand ShowPreferencesHelpCommand => new ShowHelpCommandHandler(this,
            EditVehiclePageHelp.Preferences).Subscribe();

        public DelegateCommand ShowAvailabilityHelpCommand => new ShowHelpCommandHandler(this,
            EditVehiclePageHelp.Availability).Subscribe();

        /// <summary>
        /// Gets a new UnPublishCommandHandeler bound to this view model on every read.
        /// </summary>
        public DelegateCommand UnPublishCommand => new UnPublishCommandHandeler(this).Subscribe();
        /// <summary>
        /// UpdateVehicleData sets this back to true on every load.
        /// </summary>
        internal bool CanExecute = true;

        public EditMyVehicleMenuPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IVehicleService vehicleService, ITripService tripService, IConfigurationsManager configurationsManager) :
            base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            TripService = tripService;
            _configurationsManager = configurationsManager;
            // The only command created once, in the constructor, rather than on each property
            // read.
            VideoTutorialPressed = new DelegateCommand(async () => { await OpenVideoTutorial(); });
        }

        private async Task OpenVideoTutorial()
        {
            await NavigationService.NavigateAsync("AddVehicleTutorial");
        }

        /// <summary>
        /// Rebuilds every derived model and flag from the vehicle held in StateManager. Run order
        /// matters: the state is computed first, then the flags, then the price, and the insurance
        /// status last, because the insurance status reads CanShowPrice and _priceRange set by
        /// ShowPrice.
        /// </summary>
        private async Task UpdateVehicleData()
        {
            ShowLoading();
            CanExecute = true;
            // When the stored item is missing or not a MyVehicle, an empty MyVehicle is used, so
            // the code below never sees a null vehicle here.
            MyVehicle =
                Singleton<StateManager>.Instance.GetItem("MyVehicle") as MyVehicle ??
                new MyVehicle();

            MakeModelYear = MyVehicle.VehicleMakeAndModelAndManufactureYear;

            // AddVehicle is built from the loaded vehicle and published under "AddVehicle" for the
            // edit subpages.
            var vehicle = new Models.AddVehicle.AddVehicle(MyVehicle);
            // Only an inspection that already has an image code gets the vehicle's code copied
            // onto it. Otherwise its VehicleCode stays as the AddVehicle constructor set it.
            if (vehicle.AutoCareInspection.ImageCode != null)
            {
                vehicle.AutoCareInspection.VehicleCode = vehicle.VehicleCode;
            }

            Singleton<StateManager>.Instance.SetItem("AddVehicle",
                vehicle);

            // TripPreferences is published as a new object wrapping the vehicle's preferences,
            // with the vehicle code filled in.
            Singleton<StateManager>.Instance.SetItem("TripPreferences",
                new TripPreferences(MyVehicle.TripPreferences) { VehicleCode = MyVehicle.VehicleCode });
            Singleton<StateManager>.Instance.SetItem("AutoCareInspection",
                vehicle.AutoCareInspection);
            // Runs before the flags below, which do not depend on it. It also writes the result to
            // StateManager under "VehicleState".
            await DetermineVehicleState(MyVehicle);

            if (MyVehicle != null)
            {
                // Delivery range is only filled when delivery is enabled. For example, IsDelivery
                // true with a distance of 25 gives Range 25, while IsDelivery false leaves Range
                // at its default.
                SelectedDeliveryRange = new DeliveryRange
                {
                    DeliveryEnabled = MyVehicle.IsDelivery
                };
                if (MyVehicle.IsDelivery)
                {
                    SelectedDeliveryRange.Range = MyVehicle.CarDeliveryDistance;
                }


                // Car details count as complete only when all six fields are non-null.
                IsCarDetailsApproved = MyVehicle.Make != null && MyVehicle.Model != null &&
                                       MyVehicle.ManufactureYear != null
                                       && MyVehicle.Cc != null && MyVehicle.OdometerRange != null &&
                                       MyVehicle.TransmissionType != null;
                // Photos need a profile image plus at least one interior and one exterior image.
                // Three exterior images and zero interior images gives false.
                IsCarPhotosApproved = MyVehicle.Images != null && MyVehicle.Images.ProfileImage != null &&
                                      MyVehicle.Images.InteriorImages != null &&
                                      MyVehicle.Images.InteriorImages.Count > 0
                                      && MyVehicle.Images.ExteriorImages != null &&
                                      MyVehicle.Images.ExteriorImages.Count > 0;
                // Pricing needs MinTripDays set and a positive TotalDailyRate. A rate of 0 with
                // MinTripDays 2 still gives false.
                IsPricingApproved = MyVehicle.TripPreferences != null &&
                                    MyVehicle.TripPreferences.MinTripDays != null &&
                                    MyVehicle.TripPreferences.TotalDailyRate != null &&
                                    MyVehicle.TripPreferences.TotalDailyRate > 0;
                // Features and accessories must both be non-empty, the description must be
                // non-blank, and the smoking choice must be set.
                IsCarFeaturesApproved = MyVehicle.Features != null && MyVehicle.Features.Count > 0 &&
                                        !string.IsNullOrEmpty(MyVehicle.Description) &&
                                        MyVehicle.Accessories != null && MyVehicle.Accessories.Count > 0 &&
                                        MyVehicle.IsSmokingAllowed != null;
                // Must finish before SetInsuranceVerificationStatus, which reads CanShowPrice and
                // _priceRange.
                await ShowPrice();
                SetInsuranceVerificationStatus();
                // The label is the insurance header followed by either the personal or the other
                // header, depending on IsPersonalInsurance.
                InsuranceLabel = AppResource.insuranceHeader + " " +
                                 (IsPersonalInsurance
                                     ? AppResource.PersonalHeader
                                     : AppResource.ElmeliaHeader);
            }

            HideLoading();
        }

        /// <summary>
        /// Fetches the price range only when trip preferences exist. Otherwise CanShowPrice and
        /// _priceRange keep whatever values they had from an earlier call.
        /// </summary>
        private async Task ShowPrice()
        {
            if (MyVehicle == null)
            {
                return;
            }

            if (MyVehicle.TripPreferences != null)
            {
                var price = await VehicleService.GetVehiclePrice(MyVehicle.VehicleCode);
                _priceRange = price.Data;
                // CanShowPrice is true exactly when the service returned a non-null range.
                CanShowPrice = _priceRange != null;
            }
        }

        /// <summary>
        /// Chooses the insurance status from the vehicle's insurance document, or from price
        /// availability when there is no document.
        /// </summary>
        private void SetInsuranceVerificationStatus()
        {
            if (MyVehicle.InsuranceDocument == null)
            {
                IsPersonalInsurance = true;
                // With no document, a fetched price range counts as Verified. When no range was
                // returned, or ShowPrice skipped the fetch, the status is NotSubmitted.
                if (CanShowPrice && _priceRange != null)
                {
                    InsuranceVerificationStatus = (int)VerificationStatus.Verified;
                }
                else
                {
                    InsuranceVerificationStatus = (int)VerificationStatus.NotSubmitted;
                }
            }
            else
            {
                IsPersonalInsurance = true;
                // With a document present, its own verification status is used, cast to int.
                InsuranceVerificationStatus = (int)MyVehicle.InsuranceDocument.VerificationStatus;
            }
        }

        /// <summary>
        /// Maps the pair (license status, inspection status) to a VehicleDetailsState. Cases with
        /// no matching branch leave VehicleState unchanged. The method is synchronous and returns a
        /// completed task.
        /// </summary>
        private Task DetermineVehicleState(MyVehicle vehicle)
        {
            // The outer switch is on the license status and the inner switch on the inspection
            // status. License Closed maps the same way as license Submitted.
            switch (vehicle.License.VerificationStatus)
            {
                case VerificationStatus.NotSubmitted:
                    VehicleState = VehicleDetailsState.PendingLicense;
                    break;
                case VerificationStatus.Submitted:
                    // With the license Submitted, a Verified or Closed inspection is still
                    // reported as pending, and an Expired inspection takes priority over the
                    // license state.
                    switch (vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case VerificationStatus.NotSubmitted:

                            VehicleState = VehicleDetailsState.PendingLicense;

                            break;
                        case VerificationStatus.Submitted:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case VerificationStatus.Verified:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection;
                            break;
                        case VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case VerificationStatus.Closed:

                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;

                            break;
                        default:
                            break;
                    }

                    break;
                case VerificationStatus.Verified:

                    switch (vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case VerificationStatus.NotSubmitted:
                            // When the inspection is not optional, a verified license alone gives
                            // VerifiedLicense. Otherwise the state depends on the daily rate and
                            // publication. For example, a rate of 40 on an unpublished vehicle
                            // gives the "skipped, submitted trip preference" state.
                            if (IsAlredorInspectionOptional != true)
                            {
                                VehicleState = VehicleDetailsState.VerifiedLicense;
                            }
                            else
                            {
                                // A positive DailyRate is treated as trip preferences having been
                                // saved.
                                if (vehicle.TripPreferences.DailyRate > 0)
                                {
                                    if (vehicle.IsPublished)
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
                                }
                            }

                            break;
                        case VerificationStatus.Submitted:
                            VehicleState = VehicleDetailsState.VerifiedLicenseAndPendingAlredorInspection;

                            break;
                        // Mirrors the optional-inspection branch above. A positive rate on a
                        // published vehicle gives SubmittedTripPreferenceAndSubmittedAvailability,
                        // and a rate of 0 gives the plain verified-both state.
                        case VerificationStatus.Verified:
                            // Check if trip preferences is saved
                            if (vehicle.TripPreferences.DailyRate > 0)
                            {
                                if (vehicle.IsPublished)
                                {
                                    VehicleState =
                                        VehicleDetailsState.SubmittedTripPreferenceAndSubmittedAvailability;
                                }
                                else
                                {
                                    VehicleState = VehicleDetailsState.SubmittedTripPreference;
                                }
                            }
                            else
                            {
                                VehicleState = VehicleDetailsState.VerifiedLicenseAndVerifiedAlredorInspection;
                            }

                            break;
                        case VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.VerifiedLicenseAndRejectedAlredorInspection;

                            break;
                        case VerificationStatus.Closed:

                            VehicleState = VehicleDetailsState.VerifiedLicenseAndPendingAlredorInspection;

                            break;
                        default:
                            break;
                    }

                    break;
                // With the license Rejected, a Verified inspection reports RejectedLicense, and a
                // Closed inspection is treated as pending.
                case VerificationStatus.Rejected:

                    switch (vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case VerificationStatus.NotSubmitted:
                            VehicleState = VehicleDetailsState.RejectedLicense;

                            break;
                        case VerificationStatus.Submitted:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection;

                            break;
                        case VerificationStatus.Verified:
                            VehicleState = VehicleDetailsState.RejectedLicense;
                            break;
                        case VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndRejectedAlredorInspection;

                            break;
                        case VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;

                            break;
                        case VerificationStatus.Closed:
                            VehicleState = VehicleDetailsState.RejectedLicenseAndPendingAlredorInspection;

                            break;
                        default:
                            break;
                    }

                    break;
                case VerificationStatus.Expired:

                    switch (vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case VerificationStatus.NotSubmitted:
                            break;
                        case VerificationStatus.Submitted:
                            break;
                        case VerificationStatus.Verified:
                            break;
                        case VerificationStatus.Rejected:
                            break;
                        case VerificationStatus.Expired:
                            break;
                        case VerificationStatus.Closed:
                            break;
                        default:
                            break;
                    }

                    break;
                // Closed license statuses follow the same inspection mapping as the Submitted
                // license branch.
                case VerificationStatus.Closed:
                    switch (vehicle.AutoCareInspection.VerificationStatus)
                    {
                        case VerificationStatus.NotSubmitted:
                            VehicleState = VehicleDetailsState.PendingLicense;
                            break;
                        case VerificationStatus.Submitted:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case VerificationStatus.Verified:
                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;
                            break;
                        case VerificationStatus.Rejected:
                            VehicleState = VehicleDetailsState.PendingLicenseAndRejectedAlredorInspection;
                            break;
                        case VerificationStatus.Expired:
                            VehicleState = VehicleDetailsState.ExpiredAutoCareInspection;
                            break;
                        case VerificationStatus.Closed:

                            VehicleState = VehicleDetailsState.PendingLicenseAndPendingAlredorInspection;

                            break;
                        default:
                            break;
                    }

                    break;
                default:
                    break;
            }

            // The computed state is published so other pages can read it from StateManager under
            // "VehicleState".
            Singleton<StateManager>.Instance.SetItem("VehicleState", VehicleState);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reloads the vehicle list and replaces MyVehicle with the entry whose code matches.
        /// Nothing happens when the current code is null or whitespace.
        /// </summary>
        private async Task RefreshVehicleData()
        {
            var myVehicleVehicleCode = MyVehicle?.VehicleCode;
            if (!string.IsNullOrWhiteSpace(myVehicleVehicleCode))
            {
                var myVehicles = await VehicleService.GetMyVehicles();
                // If no vehicle matches, null is stored and assigned. UpdateVehicleData then falls
                // back to an empty MyVehicle when it reads the item back.
                var selectedVehicle =
                    myVehicles.Data.FirstOrDefault(vehicle => vehicle.VehicleCode == myVehicleVehicleCode);
                Singleton<StateManager>.Instance.SetItem("MyVehicle", selectedVehicle);
                MyVehicle = selectedVehicle;
            }
        }

        /// <summary>
        /// On a new navigation, loads only when AddVehicleMode selects a non-add mode. On a return
        /// navigation, it first refetches from the service and then rebuilds, so edits made on
        /// subpages are shown.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();
            if (navigationMode == NavigationMode.New)
            {
                // Without this parameter, ScreenMode and IsNewMode keep their previous values. On
                // a fresh instance, IsNewMode stays true and no data is loaded.
                if (parameters.ContainsKey("AddVehicleMode"))
                {
                    ScreenMode = (AddVehicleMode)parameters["AddVehicleMode"];
                    IsNewMode = ScreenMode == AddVehicleMode.AddNewVehicle;
                }

                // Add mode skips loading, since there is no existing vehicle to show yet.
                if (!IsNewMode)
                {
                    await UpdateVehicleData();
                }
            }
            else
            {
                // The refresh must come first, because UpdateVehicleData reads the vehicle that
                // RefreshVehicleData stores under "MyVehicle".
                if (!IsNewMode)
                {
                    await RefreshVehicleData();
                    await UpdateVehicleData();
                }
            }

            HideLoading();
        }

        /// <summary>
        /// Runs only when a VehicleCode parameter is present and the page is not in add mode. It
        /// looks the vehicle up by code, publishes it, and then runs the New-navigation path.
        /// </summary>
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            ShowLoading();
            // The null-conditional compare means a null parameters object skips the whole block
            // instead of throwing.
            if (parameters?.ContainsKey("VehicleCode") == true && !IsNewMode)
            {
                var vehicleCode = parameters.GetValue<string>("VehicleCode");
                var myVehicles = await VehicleService.GetMyVehicles();
                MyVehicle = myVehicles.Data.FirstOrDefault(v => v.VehicleCode == vehicleCode);
                Singleton<StateManager>.Instance.SetItem("MyVehicle", MyVehicle);
                if (MyVehicle != null)
                {
                    await DetermineVehicleState(MyVehicle);
                }
                // Runs even when no vehicle matched, in which case ShowPrice returns immediately
                // because MyVehicle is null.
                await ShowPrice();
                // Reuses the New-navigation path with the same parameters. That path may read
                // AddVehicleMode again and then runs UpdateVehicleData, which recomputes the state
                // and price from the stored vehicle.
                await OnNavigation(parameters, NavigationMode.New);
            }

            HideLoading();
        }
    }
}
