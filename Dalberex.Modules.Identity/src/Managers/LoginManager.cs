/*
 * Signs a user in, either with credentials or with the stored session token, and then fills the
 * locally stored user settings from the token and the profile services. Both entry points follow
 * the same order: decode the JWT, publish the owner tiers to the shared StateManager, choose one
 * active role, write the basic token data and start the session, save, begin push registration,
 * fetch the profiles, save again, report identity to analytics, and finally register the user with
 * Intercom on the main thread. The private static Set*InSettings helpers turn profile DTOs into
 * settings fields and derive the submitted and verified flags from each verification status.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.Utilities;
using EnumsNET;
using Microsoft.AppCenter;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Dalberex.Modules.Identity.Managers
{
	/// <summary>
	/// The static helpers only change the UserSettings instance they are given. The two public
	/// methods save it through _userSettingsManager at fixed points in the flow.
	/// </summary>
	public class LoginManager : ILoginManager
	{
		private readonly IIdentityService _identityService;
		private readonly ISessionManager _sessionManager;
		private readonly IPushNotificationManager _pushNotificationManager;
		private readonly IUserSettingsManager _userSettingsManager;
		private readonly IFacebookTracker _facebookTracker;
		private readonly IFirebaseTracker _firebaseTracker;
		private readonly IIntercomService _intercomService;

		// ReSharper disable once InconsistentNaming
		private readonly UserRole[] _availableUserRoles =
		{
			UserRole.Driver,
			UserRole.CarOwner
		};

		public LoginManager(
			IIdentityService identityService,
			ISessionManager sessionManager,
			IPushNotificationManager pushNotificationManager,
			IUserSettingsManager userSettingsManager,
			IFacebookTracker facebookTracker,
			IFirebaseTracker firebaseTracker,
			IIntercomService intercomService)
		{
			_identityService = identityService;
			_sessionManager = sessionManager;
			_pushNotificationManager = pushNotificationManager;
			_userSettingsManager = userSettingsManager;
			_facebookTracker = facebookTracker;
			_firebaseTracker = firebaseTracker;
			_intercomService = intercomService;
		}

		/// <summary>
		/// A null profile, or a null VerificationStatus, counts as NotSubmitted, so both
		/// identification flags become false. A submitted document with a null DocumentType is
		/// stored as Passport. Any DocumentType other than Passport, NationalId or null throws
		/// InvalidEnumArgumentException, which ends the whole login.
		/// </summary>
		private static void SetIdentificationDataInSettings(
			UserSettings userSettings,
			Common.Models.Profile.NationalIdProfile nationalId)
		{
			// The cast to a nullable type lets one ?? cover both a missing profile and a missing
			// status.
			userSettings.IdentificationDocumentVerificationStatus = (VerificationStatus?)nationalId?.VerificationStatus
				?? VerificationStatus.NotSubmitted;

			userSettings.IsIdentificationSubmitted =
				userSettings.IdentificationDocumentVerificationStatus != VerificationStatus.NotSubmitted;

			userSettings.IsIdentificationVerified =
				userSettings.IdentificationDocumentVerificationStatus == VerificationStatus.Verified;

			if (userSettings.IsIdentificationSubmitted
				&& !(nationalId is null))
			{
				// Set Identification Document Type
				userSettings.IdentificationDocumentType = nationalId.DocumentType switch
				{
					IdentityTypes.Passport => NationalIdType.Passport,
					IdentityTypes.NationalId => NationalIdType.NationalId,
					null => NationalIdType.Passport,
					_ => throw new InvalidEnumArgumentException(
						nameof(nationalId.DocumentType),
						(int)nationalId.DocumentType.Value,
						typeof(IdentityTypes))
				};
			}
			else
			{
				// Passport is also the stored type when nothing has been submitted, so the field
				// is never left with a value from an earlier login.
				userSettings.IdentificationDocumentType = NationalIdType.Passport;
			}
		}

		/// <summary>
		/// A null model only clears IsExtraAvailable. The profession, employment, marital and
		/// social fields keep whatever the settings already held.
		/// </summary>
		private static void SetExtraInfoDataInSettings(
			UserSettings userSettings,
			Common.Models.ExtraInfo extraInfoModel)
		{
			if (!(extraInfoModel is null))
			{
				userSettings.ProfessionStatus = extraInfoModel.ProfessionStatus;
				userSettings.IsExtraAvailable = true;

				// Student Settings
				userSettings.StudentInstitute = extraInfoModel.StudentInstitute;
				userSettings.ProofOfStudyDocument = extraInfoModel.ProofOfStudyDocument;

				// Employment Settings
				userSettings.EmploymentJobTitle = extraInfoModel.EmploymentJobTitle;
				userSettings.EmploymentCompany = extraInfoModel.EmploymentCompany;
				userSettings.EmploymentHrLetter = extraInfoModel.EmploymentHrLetter;

				// Marital Status Settings
				userSettings.MaritalStatus = extraInfoModel.ProfessionStatus is null
					? null
					: extraInfoModel.MaritalStatus ?? MaritalStatusType.NotMentioned;

				// Social Profiles Settings
				if (extraInfoModel.SocialProfiles?.Count > 0)
				{
					foreach (var socialProfile in extraInfoModel.SocialProfiles)
					{
						// Each platform that is not Facebook is written into the LinkedIn fields,
						// and later list entries overwrite earlier ones. For example, with
						// [Facebook, X, Y] the LinkedIn fields end up holding Y's data.
						if (socialProfile.Platform == SocialMediaPlatformType.Facebook)
						{
							userSettings.FacebookUserId = socialProfile.PlatformUserId;
							userSettings.FacebookUserUrl = socialProfile.PlatformUserUrl;
						}
						else
						{
							userSettings.LinkedInUserId = socialProfile.PlatformUserId;
							userSettings.LinkedInUserUrl = socialProfile.PlatformUserUrl;
						}
					}
				}
			}
			else
			{
				userSettings.IsExtraAvailable = false;
			}
		}

		/// <summary>
		/// The caller must pass a non-null profile. A missing tier is cast from -1, so the enum
		/// holds -1 and not one of its named values. Missing trip days become 0.
		/// </summary>
		private static void SetOwnerIncentiveDataInSettings(
			UserSettings userSettings,
			Common.Models.Profile.OwnerProfile ownerProfile)
		{
			userSettings.CurrentTier = (TierCategory)(ownerProfile.CurrentTier ?? -1);
			userSettings.NextTier = (TierCategory)(ownerProfile.NextTier ?? -1);
			userSettings.CompletedTripDays = ownerProfile.CompletedTripDays ?? 0;
			userSettings.CompletedTripsCount = ownerProfile.CompletedTripsCount;
			userSettings.CancelledRequests = ownerProfile.CancelledRequests;
		}

		/// <summary>
		/// When no licence is present, the status becomes NotSubmitted. Otherwise the raw status is
		/// cast directly to VerificationStatus, and both licence flags are derived from the result.
		/// </summary>
		private static void SetDrivingLicenseDataInSettings(
			UserSettings userSettings,
			Common.Models.Profile.DrivingLicenseProfile drivingLicense)
		{
			if (drivingLicense is null)
			{
				userSettings.DrivingLicenseStatus = VerificationStatus.NotSubmitted;
			}
			else
			{
				userSettings.DrivingLicenseStatus = (VerificationStatus)drivingLicense.VerificationStatus;
			}

			userSettings.IsDriverLicenseSubmitted =
				userSettings.DrivingLicenseStatus != VerificationStatus.NotSubmitted;

			userSettings.IsDriverLicenseVerified =
				userSettings.DrivingLicenseStatus == VerificationStatus.Verified;
		}

		/// <summary>
		/// This repeats the licence pattern for the criminal record, storing it as the supporting
		/// document status and flags.
		/// </summary>
		private static void SetSupportingDocumentDataInSettings(
			UserSettings userSettings,
			Common.Models.Profile.CriminalRecord criminalRecord)
		{
			if (criminalRecord is null)
			{
				userSettings.SupportingDocumentStatus = VerificationStatus.NotSubmitted;
			}
			else
			{
				userSettings.SupportingDocumentStatus = (VerificationStatus)criminalRecord.VerificationStatus;
			}

			userSettings.IsSupportingDocumentSubmitted =
				userSettings.SupportingDocumentStatus != VerificationStatus.NotSubmitted;

			userSettings.IsSupportingDocumentVerified =
				userSettings.SupportingDocumentStatus == VerificationStatus.Verified;
		}

		/// <summary>
		/// Returns the first candidate that is both a defined UserRole and one of
		/// _availableUserRoles, which are Driver and CarOwner. The argument is checked first and
		/// reported as LoginRequest; the stored settings role is checked next and reported as
		/// SettingsManager. For example, passing UserRole.None fails the membership check and falls
		/// through to the settings. If neither candidate passes, the result is (null, None).
		/// </summary>
		private async Task<(UserRole?, UserRoleOrigin)> TryGetUserRoleAndOrigin(UserRole? userRole = default)
		{
			UserRole? selectedUserRole = default;
			var userRoleOrigin = UserRoleOrigin.None;

			// Check if the user role was passed into the method as an argument
			if (userRole.HasValue
				&& EnumsNET.Enums.IsDefined(typeof(UserRole), userRole.Value)
				&& _availableUserRoles.Contains(userRole.Value))
			{
				selectedUserRole = userRole.Value;
				userRoleOrigin = UserRoleOrigin.LoginRequest;
			}

			if (selectedUserRole.HasValue)
			{
				return (selectedUserRole, userRoleOrigin);
			}

			// Check if the current user role in the settings manager is valid
			UserSettings userSettings = await _userSettingsManager.GetSettings().ConfigureAwait(false);

			// IsDefined rejects stored numeric values that have no enum member before the
			// membership check runs.
			if (EnumsNET.Enums.IsDefined(typeof(UserRole), userSettings.UserRole)
				&& _availableUserRoles.Contains(userSettings.UserRole))
			{
				selectedUserRole = userSettings.UserRole;
				userRoleOrigin = UserRoleOrigin.SettingsManager;
			}

			return selectedUserRole.HasValue
				? (selectedUserRole, userRoleOrigin)
				: (null, userRoleOrigin);
		}

		/// <summary>
		/// Copies the token claims into the settings and starts the session. Nothing is saved here,
		/// so callers must call UpdateProfile afterwards. The session receives the userCountry
		/// argument itself, which may be null, and not the stored UserCountry.
		/// </summary>
		private async Task UpdateBasicDataInSettings(
			UserSettings userSettings,
			UserRole? activeUserRole,
			TokenData tokenData,
			string accessToken,
			string userCountry)
		{
			userSettings.UserId = tokenData.UserId;
			userSettings.UserRoles = tokenData.UserRoles;
			userSettings.UserName = tokenData.UserName;
			userSettings.FirstName = tokenData.FirstName;
			userSettings.LastName = tokenData.LastName;
			userSettings.CountryCode = tokenData.CountryCode;

			// A blank country leaves the stored UserCountry as it was. LoginFromAccessToken relies
			// on this by passing null.
			if (!string.IsNullOrWhiteSpace(userCountry))
			{
				userSettings.UserCountry = userCountry;
			}

			userSettings.MobilePhoneNumber = tokenData.PhoneNumber;
			userSettings.IsTermsAccepted = tokenData.TermsAndConditionsAcceptanceDate.HasValue;

			await _sessionManager.StartSession(
				new Core.FE.XAM.Models.UserSession(
					tokenData.UserId,
					accessToken,
					userCountry)
			).ConfigureAwait(false);

			// The role is written last. With no active role it becomes UserRole.None.
			userSettings.UserRole = activeUserRole.GetValueOrDefault(UserRole.None);
		}

		/// <summary>
		/// Starts the driver, owner and extra-info requests before awaiting any of them, so they
		/// run at the same time. A driver or owner profile is requested only when the token's roles
		/// include that role; otherwise its task is an already-completed null. Both responses are
		/// returned so the caller can report statuses to analytics.
		/// </summary>
		private async Task<(Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.DriverProfile>,
			Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.OwnerProfile>)>
			UpdateProfileDataInSettings(
			UserSettings userSettings)
		{
			// Both branches of each conditional produce a ConfiguredTaskAwaitable, which gives the
			// ternary a single type.
			var driverProfileTask = userSettings.UserRoles.Contains(UserRole.Driver)
				? _identityService.GetDriverProfile(userSettings.UserId).ConfigureAwait(false)
				: Task.FromResult<Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.DriverProfile>>(null)
					.ConfigureAwait(true);

			var ownerProfileTask = userSettings.UserRoles.Contains(UserRole.CarOwner)
				? _identityService.GetOwnerProfile(userSettings.UserId).ConfigureAwait(false)
				: Task.FromResult<Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.OwnerProfile>>(null)
					.ConfigureAwait(true);

			// Extra info is requested for every user, whatever their roles.
			var extraInfoTask = _identityService.GetExtraInfo(userSettings.UserId).ConfigureAwait(false);

			// Await for the driver profile task and
			// set the driver license data
			var driverProfileResponse = await driverProfileTask;

			// If there is no driver data, the licence and supporting-document fields keep their
			// previous values.
			if (!(driverProfileResponse?.Data is null))
			{
				// Only a response that carries Data is used here.
				SetDrivingLicenseDataInSettings(userSettings, driverProfileResponse.Data.DrivingLicense);
				SetSupportingDocumentDataInSettings(userSettings, driverProfileResponse.Data.CriminalRecord);
			}

			// Await for the owner profile task and
			// set the owner incentive data
			var ownerProfileResponse = await ownerProfileTask;

			if (!(ownerProfileResponse?.Data is null))
			{
				SetOwnerIncentiveDataInSettings(userSettings, ownerProfileResponse.Data);
			}

			// Set the identification document
			string userEmail = null;
			Core.FE.XAM.Models.Image userImage = null;

			// The driver profile takes priority over the owner profile for identification, the
			// password flag, email and image. If neither has data, Email is set to null and
			// ImageUrl to empty.
			if (!(driverProfileResponse?.Data is null))
			{
				// Set Identification Document Data
				SetIdentificationDataInSettings(userSettings, driverProfileResponse.Data.NationalId);

				// Set “Change Password Required” flag
				userSettings.IsChangePasswordRequired = driverProfileResponse.Data.ChangePasswordIsRequired;

				// Set “User Email“ and "Image URL" data
				userEmail = driverProfileResponse.Data.Email;
				userImage = driverProfileResponse.Data.Image;
			}
			else if (!(ownerProfileResponse?.Data is null))
			{
				// Set Identification Document Data
				SetIdentificationDataInSettings(userSettings, ownerProfileResponse.Data.NationalId);

				// Set “Change Password Required” flag
				userSettings.IsChangePasswordRequired = ownerProfileResponse.Data.ChangePasswordIsRequired;

				// Set “User Email“ and "Image URL" data
				userEmail = ownerProfileResponse.Data.Email;
				userImage = ownerProfileResponse.Data.Image;
			}

			// Set the rest of the profile data
			userSettings.Email = userEmail;
			// A missing image or a blank URL is stored as an empty string, not null.
			userSettings.ImageUrl = !string.IsNullOrWhiteSpace(userImage?.Url) ? userImage.Url : string.Empty;
			userSettings.IsFirstTime = false;

			// Await for the extra info task and
			// set the extra info data
			var extraInfoResponse = await extraInfoTask;

			// Extra info is applied only when Data is present, so the null branch of
			// SetExtraInfoDataInSettings is not reached from here.
			if (!(extraInfoResponse.Data is null))
			{
				SetExtraInfoDataInSettings(userSettings, extraInfoResponse.Data);
			}

			return (driverProfileResponse, ownerProfileResponse);
		}

		/// <summary>
		/// Sends the user's identity to AppCenter, Firebase, Facebook and Segment using values
		/// already stored in the settings. This must therefore run after
		/// UpdateProfileDataInSettings has set Email.
		/// </summary>
		private void ReportToAnalytics(
			UserSettings userSettings,
			UserRole? activeUserRole,
			Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.OwnerProfile> ownerProfileResponse,
			Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.DriverProfile> driverProfileResponse)
		{
			AppCenter.SetUserId(userSettings.UserId);

			var traits = new Properties();

			_firebaseTracker.Identify(
				userSettings.UserId,
				userSettings.Email,
				userSettings.FirstName,
				null,
				userSettings.MobilePhoneNumber);

			_facebookTracker.Identify(
				userSettings.UserId,
				userSettings.Email,
				userSettings.FirstName,
				null,
				userSettings.MobilePhoneNumber);

			// Segment
			traits.Add("Phone Number", userSettings.MobilePhoneNumber);
			// The same phone number is added under two trait keys.
			traits.Add("Phone", userSettings.MobilePhoneNumber);

			traits.Add("Email", userSettings.Email);
			traits.Add("Name", userSettings.FirstName);
			// The Role trait is left out entirely when no active role was chosen.
			if (activeUserRole.HasValue)
			{
				traits.Add("Role", activeUserRole.ToHumanReadableString());
			}

			var traitsTags = new Dictionary<string, string>();

			// Each status is sent as its enum Description text through EnumsNET.
			if (ownerProfileResponse?.Data != null)
			{
				traitsTags.Add(
					"Owner Status",
					ownerProfileResponse.Data.OwnerStatus.AsString(EnumFormat.Description));
			}

			if (driverProfileResponse?.Data != null)
			{
				traitsTags.Add(
					"Driver Status",
					driverProfileResponse.Data.DriverStatus.AsString(EnumFormat.Description));
			}

			// The same tag dictionary is attached under both "traits" and "traits.tags".
			traits.Add("traits", traitsTags);
			traits.Add("traits.tags", traitsTags);

			// Alias links the current anonymous id to the user id. It has to run before the next
			// line replaces that id.
			Analytics.Client.Alias(
				Common.Settings.Settings.SegmentAnonymousId,
				userSettings.UserId,
				Common.Settings.Settings.SegmentContext);

			// A fresh anonymous id is stored, so a later alias call starts from a new id and not
			// from the one just linked.
			Common.Settings.Settings.SegmentAnonymousId = "Anon" + Guid.NewGuid();

			Analytics.Client.Identify(
				userSettings.UserId,
				traits.Flatten(),
				Common.Settings.Settings.SegmentContext);
		}

		/// <summary>
		/// A non-zero SuccessCode or a blank access token returns NoToken together with the service
		/// response, and the settings stay unchanged. Otherwise the response is returned with
		/// Success, or with SuccessWithoutUserRole when no role could be chosen.
		/// </summary>
		public async Task<(LoginStatus, Core.FE.XAM.Models.BaseResponse<Response>)> Login(
			string username,
			string userCountry,
			string password,
			UserRole? userRole = default)
		{
			Core.FE.XAM.Models.BaseResponse<Response> loginResponse =
				await _identityService.Login(username, userCountry, password);

			if (loginResponse.SuccessCode != 0
				|| string.IsNullOrWhiteSpace(loginResponse.AccessToken))
			{
				return (LoginStatus.NoToken, loginResponse);
			}

			// No expiry check is made on this freshly issued token, unlike in
			// LoginFromAccessToken.
			var decodedToken = JWT.DecodeBearerToken(loginResponse.AccessToken);

			// Set Required Claim values

			var tokenDataExtractor = new TokenDataExtractor(decodedToken.Payload);
			var tokenData = tokenDataExtractor.GetTokenData();

			Singleton<StateManager>
				.Instance
				.SetItem("OwnerTier",
					tokenData.OwnerTiers.ToList());

			// Get the active user role
			UserRole? activeUserRole = default;
			// A token with exactly one role always decides the role, and the requested role is
			// ignored. For example, with roles [Driver, CarOwner] and a request for CarOwner,
			// TryGetUserRoleAndOrigin returns CarOwner and the token contains it, so CarOwner
			// becomes active.
			if (tokenData.UserRoles.Length == 1)
			{
				activeUserRole = tokenData.UserRoles[0];
			}
			else
			{
				(var userRoleFromSettings, UserRoleOrigin origin) =
					await TryGetUserRoleAndOrigin(userRole).ConfigureAwait(false);

				// A candidate from the request or the settings is accepted only when the token
				// actually grants that role.
				if (origin != UserRoleOrigin.None
					&& userRoleFromSettings.HasValue
					&& tokenData.UserRoles.Contains(userRoleFromSettings.Value))
				{
					activeUserRole = userRoleFromSettings;
				}
			}

			UserSettings userSettings =
				await _userSettingsManager.GetSettings().ConfigureAwait(false);

			await UpdateBasicDataInSettings(
				userSettings,
				activeUserRole,
				tokenData,
				loginResponse.AccessToken,
				userCountry).ConfigureAwait(false);

			// The first save persists the basic data before any profile request is made, so it is
			// already stored if one of those requests throws.
			await _userSettingsManager.UpdateProfile(userSettings).ConfigureAwait(false);

			// The push registration task is not awaited, so login carries on while it runs.
			_pushNotificationManager.RegisterForPush().ConfigureAwait(false);

			// Profiles calls also including "Extra Info" call
			(Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.DriverProfile> driverProfileResponse,
				Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.OwnerProfile> ownerProfileResponse)
				= await UpdateProfileDataInSettings(userSettings)
					.ConfigureAwait(false);

			// The second save persists the profile and extra-info fields.
			await _userSettingsManager.UpdateProfile(userSettings).ConfigureAwait(false);

			ReportToAnalytics(userSettings, activeUserRole, ownerProfileResponse, driverProfileResponse);

			// Both Intercom calls are queued to the main thread and not awaited, so the method may
			// return before they run.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				_intercomService.RegisterIdentifiedUser(userSettings.UserId);
				_intercomService.SetLauncherVisibility(true);
			});

			return activeUserRole is null
				? (LoginStatus.SuccessWithoutUserRole, loginResponse)
				: (LoginStatus.Success, loginResponse);
		}

		/// <summary>
		/// Restores a login from the stored session. A blank token, or one whose ValidTo is already
		/// past, returns (NoToken, null) before any settings are written. On success it returns the
		/// chosen role, or null together with SuccessWithoutUserRole.
		/// </summary>
		public async Task<(LoginStatus, UserRole?)> LoginFromAccessToken()
		{
			Core.FE.XAM.Models.UserSession currentSession = await _sessionManager.GetCurrentSession();

			if (string.IsNullOrWhiteSpace(currentSession.Token))
			{
				return (LoginStatus.NoToken, null);
			}

			UserSettings userSettings = await _userSettingsManager.GetSettings();
			var activeUserRoleInSettings = userSettings.UserRole;
			// The stored role is passed in as the argument. A valid stored role is therefore
			// reported with origin LoginRequest. An invalid one fails again on the settings check,
			// giving (null, None).
			var (userRoleFromSettings, userRoleOrigin) =
				await TryGetUserRoleAndOrigin(activeUserRoleInSettings);

			var decodedToken = JWT.DecodeBearerToken(currentSession.Token);
			var tokenDataExtractor = new TokenDataExtractor(decodedToken.Payload);
			TokenData tokenData = tokenDataExtractor.GetTokenData();

			// Check if token is expired
			if (decodedToken.Payload.ValidTo < DateTime.UtcNow)
			{
				return (LoginStatus.NoToken, null);
			}

			Singleton<StateManager>
				.Instance
				.SetItem("OwnerTier",
					tokenData.OwnerTiers.ToList());

			// Set User Role
			UserRole? activeUserRole = default;

			// Role selection matches Login: a single token role wins; otherwise a valid candidate
			// is used only if the token contains it.
			if (tokenData.UserRoles.Length == 1)
			{
				activeUserRole = tokenData.UserRoles[0];
			}
			else if (userRoleOrigin != UserRoleOrigin.None
					 && userRoleFromSettings.HasValue
					 && tokenData.UserRoles.Contains(userRoleFromSettings.Value))
			{
				activeUserRole = userRoleFromSettings;
			}

			await UpdateBasicDataInSettings(
				userSettings,
				activeUserRole,
				tokenData,
				currentSession.Token,
				userCountry: null).ConfigureAwait(false);

			await _userSettingsManager.UpdateProfile(userSettings).ConfigureAwait(false);

			_pushNotificationManager.RegisterForPush().ConfigureAwait(false);

			// Profiles calls also including "Extra Info" call
			(Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.DriverProfile> driverProfileResponse,
				Core.FE.XAM.Models.BaseResponse<Common.Models.Profile.OwnerProfile> ownerProfileResponse)
				= await UpdateProfileDataInSettings(userSettings)
					.ConfigureAwait(false);

			await _userSettingsManager.UpdateProfile(userSettings).ConfigureAwait(false);

			ReportToAnalytics(userSettings, activeUserRole, ownerProfileResponse, driverProfileResponse);


			MainThread.BeginInvokeOnMainThread(() =>
			{
				_intercomService.RegisterIdentifiedUser(userSettings.UserId);
				_intercomService.SetLauncherVisibility(true);
			});

			return activeUserRole is null
				? (LoginStatus.SuccessWithoutUserRole, null)
				: (LoginStatus.Success, activeUserRole);
		}

		/// <summary>
		/// None means that neither the argument nor the settings yielded a usable role.
		/// </summary>
		private enum UserRoleOrigin
		{
			None,
			SettingsManager,
			LoginRequest,
		}

		/// <summary>
		/// NoToken covers a failed credential login as well as a missing or expired stored token.
		/// </summary>
		public enum LoginStatus
		{
			NoToken,
			Success,
			SuccessWithoutUserRole
		}
	}
}
