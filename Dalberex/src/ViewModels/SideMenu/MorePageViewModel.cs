/*
 * Backs the side menu's More page. It exposes the owner's name, picture, rating, response time and
 * tier progress as bindable properties, plus lazily built commands, most of which navigate to
 * fixed page keys. Data loads when Prism marks the view model active: LoadData fetches user
 * settings and the owner profile, then derives tier progress from a tier list cached in
 * StateManager. The internal service fields are shared with the language, logout and driver-switch
 * handlers, which receive this instance as their Context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.ViewModels.SideMenu.Commands.More;
using Prism;
using Prism.Commands;
using EnumsNET;
using Microsoft.AppCenter;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using OwnerProfile = Dalberex.Common.Models.Profile.OwnerProfile;
using Dalberex.Resources;
using Prism.Mvvm;
using AppResource = Dalberex.Resources.AppResource;
using CommonAppResource = Dalberex.Common.Resources.AppResource;

namespace Dalberex.ViewModels.SideMenu
{
	public sealed class MorePageViewModel : PageViewModel, IActiveAware
	{
		#region Properties

		private string? _incentiveMessage;
		private OwnerTier? _nextTier;
		private OwnerTier? _currentTier;
		private int _completedTrips;
		private string? _completedTripsText;
		private string? _nextTierAward;
		private double _progress;
		private TierCategory? _currentTierCategory;
		private TierCategory? _nextTierCategory;

		#endregion

		#region IActiveAware implementation

		private bool _isActive;

		/// <summary>
		/// Prism's SetProperty runs the callback only when the value actually changes, so setting
		/// the same value again does not raise IsActiveChanged or reload data.
		/// </summary>
		public bool IsActive
		{
			get => _isActive;
			set => SetProperty(ref _isActive, value, () => IsActiveChanged?.Invoke(this, EventArgs.Empty));
		}

		public event EventHandler? IsActiveChanged;

		#endregion

		/// <summary>
		/// Internal so the command handlers in this assembly can reach these services through their
		/// Context.
		/// </summary>
		internal readonly ISessionManager SessionManager;
		internal readonly IUserSettingsManager UserSettingsManager;
		internal readonly IIdentityService IdentityService;
		internal readonly IAppCulture AppCulture;
		internal readonly IIntercomService IntercomService;
		internal readonly ILookups Lookups;
		internal readonly IFacebookTracker FacebookTracker;
		internal readonly IFirebaseTracker FirebaseTracker;
		internal readonly ICultureManager CultureManager;
		internal readonly IPushNotificationManager PushNotificationManager;
		
		public string? IncentiveMessage
		{
			get => _incentiveMessage;
			set => SetProperty(ref _incentiveMessage, value);
		}

		public OwnerTier? NextTier
		{
			get => _nextTier;
			set => SetProperty(ref _nextTier, value);
		}

		public OwnerTier? CurrentTier
		{
			get => _currentTier;
			set => SetProperty(ref _currentTier, value);
		}

		public string? CompletedTripsText
		{
			get => _completedTripsText;
			set => SetProperty(ref _completedTripsText, value);
		}

		public int CompletedTrips
		{
			get => _completedTrips;
			set => SetProperty(ref _completedTrips, value);
		}

		public TierCategory? CurrentTierCategory
		{
			get => _currentTierCategory;
			set => SetProperty(ref _currentTierCategory, value);
		}

		public TierCategory? NextTierCategory
		{
			get => _nextTierCategory;
			set => SetProperty(ref _nextTierCategory, value);
		}

		public string? NextTierAward
		{
			get => _nextTierAward;
			set => SetProperty(ref _nextTierAward, value);
		}

		public double Progress
		{
			get => _progress;
			set => SetProperty(ref _progress, value);
		}


		/// <summary>
		/// Tells nullable analysis that UserSettings is non-null whenever this returns true, which
		/// lets UserRole dereference it without a check.
		/// </summary>
		[MemberNotNullWhen(true, nameof(UserSettings))]
		public bool IsSessionValid => UserSettings != null;
		
		private OwnerProfile? _ownerProfile;

		/// <summary>
		/// Username, ProfilePictureImage, Rating and ResponseTimeInMinutes are computed from this
		/// profile and store nothing, so the setter raises their change notifications by hand.
		/// </summary>
		private OwnerProfile? OwnerProfile
		{
			get => _ownerProfile;
			set => SetProperty(ref _ownerProfile, value, () =>
			{
				RaisePropertyChanged(nameof(Username));
				RaisePropertyChanged(nameof(ProfilePictureImage));
				RaisePropertyChanged(nameof(Rating));
				RaisePropertyChanged(nameof(ResponseTimeInMinutes));
			});
		}

		internal UserSettings? UserSettings
		{
			get => _userSettings;
			// UserRole is read through this object, so a change here is forwarded as a UserRole
			// change.
			set => SetProperty(ref _userSettings, value, () =>
				RaisePropertyChanged(nameof(UserRole)));
		}

		[MemberNotNullWhen(true, nameof(OwnerProfile))]
		public bool IsProfileValid => OwnerProfile != null;
		
		public string Username
		{
			get
			{
				if (!IsProfileValid)
				{
					return string.Empty;
				}
				
				// Blank name parts are dropped before joining, so a first name "Ana" with an empty
				// last name gives "Ana" and no trailing space.
				return string.Join(" ", new[]
				{
					OwnerProfile.FirstName,
					OwnerProfile.LastName
				}.Where(namePart => !string.IsNullOrWhiteSpace(namePart)));
			}
		}

		public UserRole UserRole
		{
			get
			{
				if (!IsSessionValid)
				{
					return default;
				}
				
				return UserSettings.UserRole;
			}
		}

		public ImageSource? ProfilePictureImage
		{
			get
			{
				if (!IsProfileValid)
				{
					return null;
				}
				
				// The second argument names the image used when the profile has no picture of its
				// own.
				return ImageManager.GetImageSource(OwnerProfile?.Image, "profile.png");
			}
		}

		public float Rating
		{
			get
			{
				if (!IsProfileValid)
				{
					return 0;
				}
				return OwnerProfile.RatingAverage;
			}
		}

		private UserSettings? _userSettings;
		
		public int ResponseTimeInMinutes
		{
			get
			{
				if (!IsProfileValid)
				{
					return 0;
				}
				
				// The hours arrive as text and are parsed with the current culture, so the decimal
				// separator depends on the chosen language; unparsable text shows 0.
				if (!double.TryParse(OwnerProfile.AverageResponseHours, out var averageResponseHours))
				{
					return 0;
				}

				// Example: "1.5" hours becomes 90 minutes; Math.Round on a double uses banker's
				// rounding for exact halves.
				return (int) Math.Round(averageResponseHours  * 60 );
			}
		}
		
		#region Commands

		/// <summary>
		/// DisallowNull forbids assigning null, while the nullable type allows the field to start
		/// empty until its command property first builds it.
		/// </summary>
		[DisallowNull]
		private ICommand? _goBackCommand;
		
		[DisallowNull]
		private ICommand? _openContactUsCommand;
		
		[DisallowNull]
		private ICommand? _openTermsAndConditionsCommand;
		
		[DisallowNull]
		private ICommand? _openHowItWorksCommand;
		
		[DisallowNull]
		private ICommand? _openLegalContractsCommand;
		
		[DisallowNull]
		private ICommand? _openFaqCommand;
		
		[DisallowNull]
		private ICommand? _openInsuranceCommand;
		
		[DisallowNull]
		private ICommand? _openSettingCommand;
		
		[DisallowNull]
		private ICommand? _ownerViewSelfCommand;

		[DisallowNull] 
		private ICommand? _openPromotionsAndGiftsCommand;
		
		[DisallowNull] 
		private ICommand? _showIncentiveHelpCommand;
		
		[DisallowNull] 
		private ICommand? _switchAccountCommand;
		
		[DisallowNull] 
		private ICommand? _logoutCommand;
		
		[DisallowNull]
		private ICommand? _comingSoonCommand;

		[DisallowNull] 
		private ICommand? _changeLanguageCommand;

		/// <summary>
		/// Each command is built on first read and cached in its field, so bindings get the same
		/// instance every time.
		/// </summary>
		public ICommand GoBackCommand =>
			_goBackCommand ??= new NavigationCommandHandler(NavigationService)
				.GoBack();

		public ICommand OwnerViewSelfCommand =>
			_ownerViewSelfCommand ??= new DelegateCommand(async () =>
			{
				ShowLoading();
				await NavigationService.NavigateAsync("Vehicle_OwnerProfile");
				HideLoading();
			});
		
		public ICommand ShowIncentiveHelpCommand =>
			_showIncentiveHelpCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Dalberex_IncentiveDetails");
		
		public ICommand OpenSettingCommand =>
			_openSettingCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Identity_CarOwnerProfile");
		
		public ICommand OpenPromotionsAndGiftsCommand =>
			_openPromotionsAndGiftsCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Payment_DriverPromotionsAndGifts");

		public ICommand OpenContactUsCommand =>
			_openContactUsCommand ??= new DelegateCommand(async () =>
			{
				await OpenContactUs();
			});

		/// <summary>
		/// The handler is given this view model as its Context and Subscribe returns the command
		/// that runs its DoHandle.
		/// </summary>
		public ICommand SwitchAccountCommand =>
			_switchAccountCommand ??= new SwitchToDriverCommandHandler(this)
				.Subscribe();
		
		public ICommand ComingSoonCommand =>
			_comingSoonCommand ??= new DelegateCommand(() => PageDialogService.DisplayAlertAsync(null, AppResource.comingSoon, Core.FE.XAM.Resources.AppResource.ok));

		
		public ICommand OpenHowItWorksCommand =>
			_openHowItWorksCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Dalberex_HowDalberexWorks");

		public ICommand OpenLegalContractsCommand =>
			_openLegalContractsCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Dalberex_LegalContracts");

		public ICommand OpenInsuranceCommand =>
			_openInsuranceCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Dalberex_Insurance");

		public ICommand OpenFaqCommand =>
			_openFaqCommand ??= new NavigationCommandHandler(NavigationService)
				.OpenPage("Dalberex_Faq");

		public ICommand OpenTermsAndConditionsCommand =>
			_openTermsAndConditionsCommand ??= new DelegateCommand(ExecuteTermsAndConditions);

		public ICommand ChangeLanguageCommand =>
			_changeLanguageCommand ??= new ChangeLanguageCommandHandler(this)
				.Subscribe();

		public ICommand LogoutCommand => 
			_logoutCommand ??= new LogoutCommandHandler(this)
				.Subscribe();

		/// <summary>
		/// Unlike the cached commands above, this getter builds a new command each time it is read.
		/// </summary>
		public DelegateCommand OpenTripsHistoryCommand
		{
			get { return new NavigationCommandHandler(NavigationService).OpenPage("OwnerTripHistoryScreenString"); }
		}

		#endregion

		public MorePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
			ISessionManager sessionManager, IUserSettingsManager userSettingsManager, IIdentityService identityService,
			IAppCulture appCulture, IPushNotificationManager pushNotificationManager,
			ILookups lookups, IIntercomService intercomService, IFacebookTracker facebookTracker,
			IFirebaseTracker firebaseTracker, ICultureManager cultureManager) : base(navigationService, pageDialogService)
		{
			SessionManager = sessionManager;
			UserSettingsManager = userSettingsManager;
			IdentityService = identityService;
			AppCulture = appCulture;
			PushNotificationManager = pushNotificationManager;
			Lookups = lookups;
			IntercomService = intercomService;
			FacebookTracker = facebookTracker;
			FirebaseTracker = firebaseTracker;
			CultureManager = cultureManager;
			// Subscribing here ties data loading to activation rather than to navigation.
			IsActiveChanged += MorePageViewModel_IsActiveChanged;
		}

		/// <summary>
		/// An async void handler is needed to match the EventHandler signature; deactivation is
		/// ignored.
		/// </summary>
		async void MorePageViewModel_IsActiveChanged(object? sender, EventArgs e)
		{
			if (!IsActive)
			{
				return;
			}

			await LoadData();
		}

		private async Task OpenContactUs()
		{
			await NavigationService.NavigateAsync("Identity_ContactLinks");
		}

		private async void ExecuteTermsAndConditions()
		{
			await NavigationService.NavigateAsync("Dalberex_TermsAndConditionsAggregate");
		}

		/// <summary>
		/// Profile loading runs first; the tier step fetches its own settings and does not use the
		/// UserSettings it stores.
		/// </summary>
		public async Task LoadData()
		{
			await LoadProfileData();
			await LoadTierData();
		}
		
		private async Task LoadProfileData()
		{
			UserSettings = await UserSettingsManager.GetSettings();

			// The owner profile is looked up by the user id from the settings just loaded.
			var ownerProfileResponse = await IdentityService.GetOwnerProfile(UserSettings.UserId);
			OwnerProfile = ownerProfileResponse.Data;
		}

		private async Task LoadTierData()
		{
			// The tiers come only from a list previously stored in StateManager under the key
			// "OwnerTier"; if none is stored, no tier or trip fields change.
			var tiersList = StateManager.Instance.GetItem<List<OwnerTier>>(nameof(OwnerTier));

			if (tiersList != null)
			{
				UserSettings? userSettings = await UserSettingsManager.GetSettings();
				
				CompletedTrips = userSettings.CompletedTripsCount;
				CompletedTripsText = string.Format(AppResource.completedTrips, CompletedTrips);

				if (tiersList != null && tiersList.Count > 0)
				{
					// A user whose current tier is not in the list gets an empty OwnerTier,
					// whereas an unmatched next tier stays null.
					CurrentTier = tiersList.FirstOrDefault(x => x.TierCategory == userSettings.CurrentTier) ?? new OwnerTier();
					NextTier = tiersList.FirstOrDefault(x => x.TierCategory == userSettings.NextTier);

					CurrentTierCategory = CurrentTier?.TierCategory ?? (TierCategory)(-1);
					// When no next tier matched, the category falls back to -1 cast to
					// TierCategory.
					NextTierCategory = NextTier?.TierCategory ?? (TierCategory)(-1);	

					var comp = (double)CompletedTrips;
					// Progress toward a next tier is computed only when one exists and differs
					// from the current tier; otherwise the bar shows full.
					if((NextTier != null) && (NextTier?.TierCategory != CurrentTier?.TierCategory))
					{
						// Trips remaining never go below zero: with 20 required and 5 done it is
						// 15, while with 25 done it is 0.
						var tripsRemaining = comp < NextTier!.RequiredTrips ? NextTier.RequiredTrips - (int)comp : 0;
						// Days remaining can go negative, which the message branches below treat
						// like zero.
						var daysRemaining = NextTier.MinimumTripDays - userSettings.CompletedTripDays;

						// Both counts positive produce a combined message; once trips are met only
						// days are mentioned, and once days are met only trips; with neither
						// outstanding the trips-met branch is taken.
						if (tripsRemaining > 0 && daysRemaining > 0)
						{
							IncentiveMessage = string.Format(CommonAppResource.youreNumTripsNumDaysAway, tripsRemaining, daysRemaining, NextTier);
						}
						else if (tripsRemaining <= 0)
						{
							IncentiveMessage = string.Format(CommonAppResource.youreNumDaysAway, daysRemaining, NextTier);
						}
						else if (daysRemaining <= 0)
						{
							IncentiveMessage = string.Format(CommonAppResource.youreNumTripsAway, tripsRemaining, NextTier);
						}

						NextTierAward = string.Format(CommonAppResource.egpFilter, NextTier.Award);
						// Trips drive the bar until they are met, then days take over: 5 of 20
						// trips gives 0.25, and with trips met 3 of 10 days gives 0.3. The double
						// casts avoid integer division.
						Progress = comp < NextTier.RequiredTrips ? comp / NextTier.RequiredTrips : (double)userSettings.CompletedTripDays / NextTier.MinimumTripDays;
					}
					else
					{
						Progress = 1d;
					}

				}
			}
		}

		/// <summary>
		/// Navigation does no loading here; this view model loads data when its IsActive changes.
		/// </summary>
		public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
		{
			return Task.CompletedTask;
		}
	}
}
