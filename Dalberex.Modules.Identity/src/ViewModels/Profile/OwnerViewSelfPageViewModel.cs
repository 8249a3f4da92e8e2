/*
 * Backs the page where a car owner views their own public profile. On each navigation to the page,
 * the display name is built from user settings. The owner profile is then fetched by the user's
 * id, its registration date and average response hours become localized sentences, and the profile
 * image is chosen with a "profile.png" fallback. A loading indicator is shown at the start of that
 * sequence and hidden at its end. Two commands open the owner profile settings page or go back.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Dalberex.Modules.Identity.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class OwnerViewSelfPageViewModel : PageViewModel
	{
		public readonly IIdentityService IdentityService;
		private readonly IUserSettingsManager _userSettingsManager;
		private readonly ICultureManager _cultureManager;
		public OwnerViewSelfPageViewModel(IIdentityService identityService, INavigationService navigationService, IPageDialogService pageDialogService, IUserSettingsManager userSettingsManager, ICultureManager cultureManager) : base(navigationService, pageDialogService)
        {
            IdentityService = identityService;
            _userSettingsManager = userSettingsManager;
            _cultureManager = cultureManager;
            this.Profile = new OwnerProfile();
        }
        private string _username;
	    public string Username
	    {
		    get => _username;
		    set => SetProperty(ref _username, value);
	    }

	    private string _registrationDate;

	    public string RegistrationDate
	    {
		    get => _registrationDate;
		    set => SetProperty(ref _registrationDate, value);
	    }

	    private OwnerProfile _profile = new OwnerProfile();

		public OwnerProfile Profile
		{
			get => _profile;
			set => SetProperty(ref _profile, value);
		}

		private ImageSource _rightImageDefault;
		public ImageSource RightImageDefault
		{
			// Computed on first read from the current culture: right-to-left cultures get the left
			// arrow, so the arrow keeps pointing in reading direction. After that the cached value
			// is returned until the setter replaces it.
			get => _rightImageDefault ?? (_rightImageDefault = _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "left_arrow.png" : "right_arrow.png");
			set => SetProperty(ref _rightImageDefault, value);
		}
		private string _responseHours;
		public string ResponseHours
		{
			get => _responseHours;
			set => SetProperty(ref _responseHours, value);
		}
		private ImageSource _ownerImage;
		public ImageSource OwnerImage
		{
			get => _ownerImage;
			set => SetProperty(ref _ownerImage, value);
		}

		/// <summary>
		/// Only the display name comes from here; OnNavigation reads the settings again for the
		/// user id.
		/// </summary>
		async Task LoadData()
		{
            var userSettings = await _userSettingsManager.GetSettings();

            Username = UserHelpers.CreateFullName(userSettings.FirstName, userSettings.LastName);
        }
	    public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
	    {
		    ShowLoading();
            await LoadData();
			// Stored after LoadData has finished and before the profile fetch.
			NavParams = parameters;
            var userSettings = await _userSettingsManager.GetSettings();
			var ownerProfile = await IdentityService.GetOwnerProfile(userSettings.UserId);
			
			// Formats the registration date with the Date format; Localized gives the
			// culture-specific text.
			var date = new DateTimeHandler(ownerProfile.Data.RegistrationDate, Core.FE.XAM.Enums.DateFormat.Date);
			var registrationDate = date.Localized;
			RegistrationDate = AppResource.memberSince + " " + registrationDate;
			var responseHours = ownerProfile.Data.AverageResponseHours;
			// For example, with AverageResponseHours 3 the text is the usuallyRespondWithin
			// resource, a space, "3", a space, then the hours resource.
			ResponseHours = AppResource.usuallyRespondWithin + " " + responseHours +" " + AppResource.hours;
			Profile = ownerProfile.Data;
			// Falls back to "profile.png" when the profile image cannot supply a source.
			OwnerImage = ImageManager.GetImageSource(Profile.Image, "profile.png");
			HideLoading();
	    }
	    
		/// <summary>
		/// Each read builds a new handler and command that navigates to the owner profile page.
		/// </summary>
		public DelegateCommand OpenSettingCommand
	    {
			get
			{
				return new NavigationCommandHandler(NavigationService)
					.OpenPage("Identity_CarOwnerProfile");
			}
		}
		
		public DelegateCommand GoBackCommand
		{
			get { return new NavigationCommandHandler(NavigationService).GoBack(); }
		}

	}
}
