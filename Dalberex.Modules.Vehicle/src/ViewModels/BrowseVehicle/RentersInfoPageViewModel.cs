/*
 * Fills a read-only renter summary (name, identity document and driving licence, with their
 * images) when the page is navigated to. OnNavigation takes a DriverProfile passed in the
 * navigation parameters or, failing that, fetches one by driver id through the vehicle service.
 * Either way the profile goes to SetFromDriverProfile, which maps it onto the bindable properties.
 * The loading indicator is shown before either path and hidden after it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Services.Vehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle
{
    public sealed class RentersInfoPageViewModel : PageViewModel
    {
        private readonly IVehicleService _vehicleService;

        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private IdentityTypes? _idType;
        public IdentityTypes? IdType
        {
            get => _idType;
            set => SetProperty(ref _idType, value);
        }

        private string _nationalIdString;
        public string NationalIdString
        {
            get => _nationalIdString;
            set => SetProperty(ref _nationalIdString, value);
        }

        private string _nationalIdFrontImagePath;
        public string NationalIdFrontImagePath
        {
            get => _nationalIdFrontImagePath;
            set => SetProperty(ref _nationalIdFrontImagePath, value);
        }

        private string _nationalIdBackImagePath;
        public string NationalIdBackImagePath
        {
            get => _nationalIdBackImagePath;
            set => SetProperty(ref _nationalIdBackImagePath, value);
        }

        private string _licenseNumber;
        public string LicenseNumber
        {
            get => _licenseNumber;
            set => SetProperty(ref _licenseNumber, value);
        }
        
        private DateTime? _licenseExpiryDate;
        public DateTime? LicenseExpiryDate
        {
            get => _licenseExpiryDate;
            set => SetProperty(ref _licenseExpiryDate, value);
        }

        private string _licenseFrontImagePath;
        public string LicenseFrontImagePath
        {
            get => _licenseFrontImagePath;
            set => SetProperty(ref _licenseFrontImagePath, value);
        }

        private string _licenseBackImagePath;
        public string LicenseBackImagePath
        {
            get => _licenseBackImagePath;
            set => SetProperty(ref _licenseBackImagePath, value);
        }

        /// <summary>
        /// Built on first read and then cached, so every binding that reads the property gets the
        /// same command instance.
        /// </summary>
        private ICommand _goBackCommand;
        public ICommand GoBackCommand =>
            _goBackCommand ?? 
            (_goBackCommand = new NavigationCommandHandler(NavigationService).GoBack());

        public RentersInfoPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IVehicleService vehicleService) 
            : base(navigationService, pageDialogService)
        {
            _vehicleService = vehicleService;
        }

        private void SetFromDriverProfile(DriverProfile driverProfile)
        {
            // Joins only the non-blank name parts with one space. FirstName "Ana" with LastName
            // null or "  " gives "Ana" with no trailing space, and if both parts are blank the
            // result is an empty string.
            Name = string.Join(
                ' ',
                new[] { driverProfile.FirstName, driverProfile.LastName }
                    .Where(namePart => !string.IsNullOrWhiteSpace(namePart)));

            NationalIdProfile identity = driverProfile.NationalId;
            
            // When the profile has no national id section, the four identity properties keep
            // whatever values they already held.
            if (identity != null)
            {
                IdType = identity.DocumentType;
                NationalIdString = identity.NationalNumber;
                // The null-conditional leaves the path null when GetImageUri returns no URI,
                // instead of throwing on ToString.
                NationalIdFrontImagePath = ImageManager.GetImageUri(identity.FrontImage.ImageCode, ImageSize.Medium)?.ToString();
                NationalIdBackImagePath = ImageManager.GetImageUri(identity.BackImage.ImageCode, ImageSize.Medium)?.ToString();
            }

            DrivingLicenseProfile license = driverProfile.DrivingLicense;

            // Same rule as the identity block: a missing licence section leaves the four licence
            // properties untouched.
            if (license != null)
            {
                LicenseNumber = license.Number;
                LicenseExpiryDate = new DateTimeHandler(license.ExpiryDate).Date;
                LicenseFrontImagePath = ImageManager.GetImageUri(license.FrontImage.ImageCode, ImageSize.Medium)?.ToString();
                LicenseBackImagePath = ImageManager.GetImageUri(license.BackImage.ImageCode, ImageSize.Medium)?.ToString();
            }
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            // A profile passed by the previous page takes precedence, so the service is called
            // only when no profile was passed but a driver id was. If neither key is present,
            // nothing is set.
            if (parameters.TryGetValue("DriverProfile", out DriverProfile driverProfile))
            {
                SetFromDriverProfile(driverProfile);
            }
            else if (parameters.TryGetValue("DriverId", out string driverId))
            {
                BaseResponse<DriverProfile> response = await _vehicleService.GetDriverData(driverId);

                // A null response or null Data leaves the properties as they were, so the page
                // shows empty fields.
                if (response?.Data != null)
                {
                    SetFromDriverProfile(response.Data);
                }
            }

            HideLoading();
        }
    }
}
