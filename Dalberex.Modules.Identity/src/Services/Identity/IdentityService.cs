/*
 * Client for the "identity" backend: it covers sign-up, login, verification by email, SMS or call,
 * password changes, profile and document updates, lookups, version checks and contact messages.
 * Nearly every method is one call to the inherited DataService's Get, Post or PostForm, passing a
 * service name, a route, an optional parameter object, an optional string dictionary, a flag, a
 * DataSource (Network or Cache) and sometimes a list of integer codes. Shared state is limited:
 * the application manager supplies the tenant and version, and GetTiers stores its result in the
 * StateManager singleton. The Facebook and LinkedIn profile methods bypass DataService and use
 * HttpClient directly.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Dalberex.Common.Models;
using Prism.Services;
using Dalberex.Common.Settings;
using Dalberex.Modules.Identity.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Models;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Managers;
using Dalberex.Common.Models.HelpCenter;
using Settings = Dalberex.Common.Settings.Settings;
using Dalberex.Common.Controls;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Extensions;
using ContactUs = Dalberex.Modules.Identity.Models.ContactUs;
using RatingAndReview = Dalberex.Modules.Identity.Models.RatingAndReview;
using RatingCriteria = Dalberex.Modules.Identity.Models.RatingCriteria;

namespace Dalberex.Modules.Identity.Services.Identity
{

    /// <summary>
    /// Has no members, so it only serves as the type argument for calls whose reply this class
    /// never inspects.
    /// </summary>
    public sealed class Response
    {
        public Response()
        {
        }
    }
    public class IdentityService : BaseService, IIdentityService
    {
        private readonly IDeviceService _deviceService;
        private readonly IApplicationManager _applicationManager;

        /// <summary>
        /// The string "identity" goes to BaseService, and every method except GetSettings,
        /// GetPriceCategories and the two social-profile lookups passes BaseServiceName unchanged
        /// as the service segment.
        /// </summary>
        public IdentityService(IDataService dataService,
            IDeviceService deviceService, IApplicationManager applicationManager) : base(dataService, "identity")
        {
            _deviceService = deviceService;
            _applicationManager = applicationManager;
        }

        public Task<BaseResponse<SignUpResponse>> SignUp(SignUpRequest signUpRequest)
        {
            // Overwrites any TenantCode the caller set and changes the caller's request object, so
            // a reused request always carries the current tenant.
            signUpRequest.TenantCode = _applicationManager.TenantId;
            return DataService.Post<SignUpResponse>(BaseServiceName, "register", signUpRequest,
                null, new List<int> { 102, 101, 103 });
        }

        /// <summary>
        /// Same as SignUp, including the tenant stamp and code list; only the route differs
        /// ("register/v2").
        /// </summary>
        public Task<BaseResponse<SignUpResponse>> SignUp2(SignUpRequest signUpRequest)
        {
            signUpRequest.TenantCode = _applicationManager.TenantId;
            return DataService.Post<SignUpResponse>(BaseServiceName, "register/v2", signUpRequest,
               null, new List<int> { 102, 101, 103 });
        }

        public Task<BaseResponse<Response>> AcceptTermsAndConditions() =>
            DataService.Post<Response>(BaseServiceName, "accept_terms_and_conditions");

        public Task<BaseResponse<Response>> PreRegister(PreRegisterRequest preRegisterRequest) =>
            DataService.Post<Response>(BaseServiceName, "pre_register", preRegisterRequest);

        /// <summary>
        /// The client id, scope, secret and grant type come from Settings.Identity, and only the
        /// country, username and password come from the caller. The request is sent through
        /// PostForm rather than Post.
        /// </summary>
        public Task<BaseResponse<Response>> Login(string username, string userCountry, string password)
        {
            var loginRequest = new LoginRequest
            {
                ClientId = Settings.Identity.ClientId,
                Scope = Settings.Identity.Scope,
                ClientSecret = Settings.Identity.ClientSecret,
                GrantType = Settings.Identity.GrantType,
                UserCountry = userCountry,
                Username = username,
                Password = password
            };
            // Uses the same three codes as both SignUp methods. The list is passed in the last
            // position and is named skipErrorCodes here.
            var skipErrorCodes = new List<int> { 102, 101, 103 };
            return DataService.PostForm<Response>(BaseServiceName, "login", loginRequest,
                null, skipErrorCodes);
        }

        /// <summary>
        /// Although it changes the role, this goes through Get with the new role and driver id as
        /// parameters and always reads from the network.
        /// </summary>
        public Task<BaseResponse<Response>> SwitchRole(string newRole, string uberDriverId) =>
           DataService.Get<Response>(BaseServiceName, "switch_role", new
           {
               NewRole = newRole,
               UberDriverId = uberDriverId
           }, null, true, DataSource.Network);

        /// <summary>
        /// A Network source keeps this flag from being served from cache.
        /// </summary>
        public Task<BaseResponse<bool>> IsMultipleRolesAllowed() =>
            DataService.Get<bool>(BaseServiceName, "multiple_roles/is_allowed", null, null, true, DataSource.Network);

        /// <summary>
        /// Passes false for the flag where the profile lookups pass true, and supplies code 150 in
        /// the code-list position.
        /// </summary>
        public Task<BaseResponse<Response>> SendVerificationEmail(string userId) =>
            DataService.Get<Response>(BaseServiceName, "send_verification_email", new { UserId = userId }, null,
                false, DataSource.Network, new List<int> { 150 });


        public Task<BaseResponse<Response>> SendVerificationSms(string userId) =>
         DataService.Get<Response>(BaseServiceName, "send_verification_sms", new { UserId = userId }, null,
                 false, DataSource.Network, new List<int> { 150 });
        /// <summary>
        /// Unlike the v1 call, this takes no user id. The phone number goes in the parameter object
        /// and the country code in the separate dictionary argument under the key "CountryCode".
        /// </summary>
        public Task<BaseResponse<Response>> SendVerificationSms2(string phoneNumber, string countryCode) =>
        DataService.Get<Response>(BaseServiceName, "send_verification_sms/v2", new { PhoneNumber = phoneNumber },
               new Dictionary<string, string>()
               {
                    {
                      "CountryCode", countryCode
                    }
               }
                , false, DataSource.Network, new List<int> { 150, 150, 120 });

        /// <summary>
        /// Both verify methods pair the code with a user id. The v2 phone variant below uses a
        /// phone number and country code instead.
        /// </summary>
        public Task<BaseResponse<Response>> VerifyEmail(string userId, string code) =>
            DataService.Get<Response>(BaseServiceName, "verify_email", new { UserId = userId, Code = code }, null, false, DataSource.Network);

        public Task<BaseResponse<Response>> VerifyPhoneNumber(string userId, string code) =>
            DataService.Get<Response>(BaseServiceName, "verify_phone_number", new { UserId = userId, Code = code }, null, false, DataSource.Network);

        /// <summary>
        /// Has the same shape as SendVerificationSms2, but lists only code 120.
        /// </summary>
        public Task<BaseResponse<Response>> VerifyPhoneNumber2(string phoneNumber, string code, string countryCode) =>
            DataService.Get<Response>(BaseServiceName, "verify_phone_number/v2", new { PhoneNumber = phoneNumber, Code = code }
            , new Dictionary<string, string>()
            {
                {
                  "CountryCode", countryCode
                }
            }, false, DataSource.Network, new List<int> { 120 });

        /// <summary>
        /// Has the same arguments and code list as SendVerificationSms2, but the reply is typed as
        /// bool instead of Response.
        /// </summary>
        public Task<BaseResponse<bool>> VerificationCall(string phoneNumber, string countryCode) =>
         DataService.Get<bool>(BaseServiceName, "start_verification_call", new { PhoneNumber = phoneNumber },
         new Dictionary<string, string>()
         {
                {
                  "CountryCode", countryCode
                }
         }, false, DataSource.Network, new List<int> { 150, 150, 120 });

        /// <summary>
        /// Only the email is sent; no user id or tenant is attached here.
        /// </summary>
        public Task<BaseResponse<Response>> SendForgotPassword(string email) =>
            DataService.Post<Response>(BaseServiceName, "forgot_password", new { Email = email }, null, new List<int> { 150 });

        /// <summary>
        /// Despite the name, it needs the current password and posts to "change_password", with
        /// code 117 in the code-list position.
        /// </summary>
        public Task<BaseResponse<Response>> ResetPassword(string currentPassword, string newPassword) =>
            DataService.Post<Response>(BaseServiceName, "change_password", new { CurrentPassword = currentPassword, NewPassword = newPassword }, null, new List<int> { 117 });

        /// <summary>
        /// The anonymous-object shorthand names the properties after the parameters, so the
        /// lowercase names accountNumber and userId are what DataService receives.
        /// </summary>
        public Task<BaseResponse<string>> GetUserImage(string accountNumber) =>
            DataService.Get<string>(BaseServiceName, "user-image", new { accountNumber }, null, true, DataSource.Network);

        public Task<BaseResponse<ExtraInfo>> GetExtraInfo(string userId) =>
            DataService.Get<ExtraInfo>(BaseServiceName, "get_extra_info", new { userId }, null, true, DataSource.Network,
                new List<int> { 14 });

        public Task<BaseResponse<RatingAndReview>> GetRevieweeRatingsAndReviews(RatingCriteria ratingCriteria) =>
            DataService.Post<RatingAndReview>(BaseServiceName, "reviewee_ratings_and_reviews", ratingCriteria);

        public Task<BaseResponse<OwnerProfile>> GetOwnerProfile(string userId) =>
            DataService.Get<OwnerProfile>(BaseServiceName, "owner_profile", new { userId }, null, true, DataSource.Network);

        /// <summary>
        /// The completed-trip count and both overall-status calls read from DataSource.Cache, while
        /// the full owner and driver profiles read from the network.
        /// </summary>
        public Task<BaseResponse<int>> GetOwnerCompletedTrips(string userId) =>
            DataService.Get<int>(BaseServiceName, "owner_completed_trips_count", new { userId }, null, true, DataSource.Cache);

        public Task<BaseResponse<int>> GetOwnerOverallStatus(string userId) =>
            DataService.Get<int>(BaseServiceName, "get_owner_overall_status", new { userId }, null, true, DataSource.Cache);
        public Task<BaseResponse<DriverProfile>> GetDriverProfile(string userId) =>
            DataService.Get<DriverProfile>(BaseServiceName, "driver_profile", new { userId }, null, true, DataSource.Network);

        public Task<BaseResponse<int>> GetDriverOverallStatus(string userId) =>
            DataService.Get<int>(BaseServiceName, "get_driver_overall_status", new { userId }, null, true, DataSource.Cache);


        /// <summary>
        /// Only an image code is sent; the picture itself is assumed to be stored already under
        /// that code.
        /// </summary>
        public Task<BaseResponse<Response>> UpdateUserProfilePicture(string imageCode) =>
            DataService.Post<Response>(BaseServiceName, "update_user_profile_picture", new { imageCode });

        public Task<BaseResponse<Response>> UpdateNationalId(UpdateNationalId updateNationalId) =>
            DataService.Post<Response>(BaseServiceName, "update_national_id", updateNationalId);

        public Task<BaseResponse<bool>> UpdateExtraInfo(UpdateExtraInfoModel updateExtraInfoModel) =>
            DataService.Post<bool>(BaseServiceName, "set_extra_info", updateExtraInfoModel);

        public Task<BaseResponse<Response>> UpdateOwnerProfile(OwnerRequest ownerProfile) =>
            DataService.Post<Response>(BaseServiceName, "update_owner_profile", ownerProfile);

        public Task<BaseResponse<Response>> UpdateDriverProfile(DriverRequest driverProfile) =>
            DataService.Post<Response>(BaseServiceName, "update_driver_profile", driverProfile);

        public Task<BaseResponse<Response>> UpdateUberProfileDetails(UpdateUberProfileDetails updateUberProfileDetails) =>
            DataService.Post<Response>(BaseServiceName, "update_uber_profile_details", updateUberProfileDetails);

        public Task<BaseResponse<Response>> UpdateDrivingLicense(DrivingLicense licenseNumber) =>
            DataService.Post<Response>(BaseServiceName, "update_driving_license", licenseNumber);

        /// <summary>
        /// The three strings are sent as they are, issueDate included, with no parsing or
        /// validation here.
        /// </summary>
        public Task<BaseResponse<Response>> UpdateCriminalRecord(string scannedCopyImageCode, string scannedBackImageCode, string issueDate) =>
           DataService.Post<Response>(BaseServiceName, "update_criminal_record", new
           {
               scannedCopyImageCode,
               scannedBackImageCode,
               issueDate
           });


        public Task<BaseResponse<Response>> UpdateResidency(Residency residency) =>
            DataService.Post<Response>(BaseServiceName, "update_residency", residency);

        /// <summary>
        /// Although it updates state, this is sent through Get, with the payment method enum and
        /// card code as parameters from the network.
        /// </summary>
        public Task<BaseResponse<Response>> UpdateUserPaymentMethod(PaymentMethods paymentMethod, string creditCardCode) =>
            DataService.Get<Response>(BaseServiceName, "update_user_payment_method", new { PaymentMethod = paymentMethod, CreditCardCode = creditCardCode }, null, true, DataSource.Network);

        /// <summary>
        /// Code 14 is listed here, as it is for GetExtraInfo.
        /// </summary>
        public Task<BaseResponse<Response>> RateReviewUser(ReviewUser reviewUser) =>
            DataService.Post<Response>(BaseServiceName, "rate_review_user", reviewUser, null, new List<int> { 14 });

        /// <summary>
        /// Sends the app's version and the device platform in lower case, then may overwrite the
        /// server's IsLatest with a local comparison.
        /// </summary>
        public async Task<BaseResponse<ApplicationVersionResponse>> CheckApplicationVersion()
        {
            var version = _applicationManager.Version;
            // ConfigureAwait(false) lets the rest run off the caller's context, so callers must
            // not rely on being back on the UI thread.
            var response = await DataService.Post<ApplicationVersionResponse>(BaseServiceName, "version/check_application_version", new
            {
                CurrentAppVersion = version,
                DevicePlatform = _deviceService.DeviceRuntimePlatform.ToLowerInvariant()
            }).ConfigureAwait(false);
            // Only rechecks when the server said "not latest" and gave a version. A server true is
            // never rechecked, and with null Data or an empty LatestVersionNumber, for example
            // {IsLatest=false, LatestVersionNumber=""}, the reply returns unchanged.
            if (response.Data != null && !response.Data.IsLatest && !string.IsNullOrEmpty(response.Data.LatestVersionNumber))
            {
                // VersionComparison.IsLatestVersion is given the installed version first and the
                // server's latest second, and its result replaces IsLatest.
                response.Data.IsLatest = VersionComparison.IsLatestVersion(version, response.Data.LatestVersionNumber);
            }
            return response;
        }
        /// <summary>
        /// This is the only call that adds a suffix to the service name ("/configurations"), and it
        /// reads from cache.
        /// </summary>
        public Task<BaseResponse<List<Setting>>> GetSettings() =>
            DataService.Get<List<Setting>>(BaseServiceName + "/configurations", "settings", null, null, true, DataSource.Cache);


        public Task<BaseResponse<CityArea>> GetCityAreaDetails(string cityCode, string areaCode) =>
            DataService.Get<CityArea>(BaseServiceName, "city_area_details", new { cityCode, areaCode }, null, true, DataSource.Cache);


        public Task<BaseResponse<CityAreas>> GetCitiesWithAreasDetails() =>
            DataService.Get<CityAreas>(BaseServiceName, "cities_with_areas_details", null, null, true, DataSource.Cache);


        /// <summary>
        /// The route is "county_details"; it is kept as written because it must match the backend.
        /// </summary>
        public Task<BaseResponse<Common.Models.Address.Country>> GetCountryDetails(string countryCode) =>
            DataService.Get<Common.Models.Address.Country>(BaseServiceName, "county_details", new { countryCode }, null, true, DataSource.Cache);

        /// <summary>
        /// Goes to the "vehicle" service instead of BaseServiceName.
        /// </summary>
        public Task<BaseResponse<List<PriceCategory>>> GetPriceCategories() =>
            DataService.Get<List<PriceCategory>>("vehicle", "price_categories", null, null, true, DataSource.Cache);

        public Task<BaseResponse<string>> GetBlobStorageKey() =>
            DataService.Get<string>(BaseServiceName, "get_blob_storage_key", null, null, true, DataSource.Network);

        /// <summary>
        /// Fetches tiers from cache and publishes them process-wide, so later readers of the
        /// "OwnerTier" key see the last result.
        /// </summary>
        public async Task<BaseResponse<List<OwnerTier>>> GetTiers()
        {
            var response = await DataService.Get<List<OwnerTier>>(BaseServiceName, "get_all_tiers", null, null, true, DataSource.Cache).ConfigureAwait(false);
            // Stores response.Data whatever it holds, including null after a failed call,
            // replacing any earlier tiers.
            Singleton<StateManager>.Instance.SetItem("OwnerTier", response.Data);
            return response;
        }

        public async Task<FacebookProfile> GetFacebookProfileAsync(string accessToken)
        {
            // The host goes through ProfileLookupHost.Resolve, then a fixed field list is added.
            // The access token is appended unescaped to the query string and also sent as a Bearer
            // header below.
            var facebookGraphApiUri = ProfileLookupHost.Resolve("https://graph.facebook.com") + "/v2.7/me/?fields=name,picture,location,locale,link,cover,age_range,devices,email,first_name,last_name,gender,hometown,is_verified,languages&access_token=" + accessToken;
            // A new HttpClient is created for each call and never disposed here.
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
            var response = await httpClient.GetAsync(facebookGraphApiUri);

            // HTTP error statuses give null instead of an exception, so callers must check for
            // null. Failures inside GetAsync itself still propagate.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // Deserializes straight from the response stream with Newtonsoft instead of buffering
            // a string, and the using blocks dispose both readers.
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
            using (var reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<FacebookProfile>(reader);
            }
        }
        public async Task<LinkedInProfile> GetLinkedInProfileAsync(string accessToken)
        {
            // Unlike the Facebook call, the token goes only in the Authorization header. The
            // variable name is kept as it stands, although it holds the LinkedIn URI.
            var facebookGraphApiUri = new Uri(ProfileLookupHost.Resolve("https://api.linkedin.com") + "/v2/me");
            // Writes the resolved URI to the console on each call.
            Console.WriteLine(facebookGraphApiUri);
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
            var response = await httpClient.GetAsync(facebookGraphApiUri);

            // As with Facebook, a non-success status returns null.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
            using (var reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<LinkedInProfile>(reader);
            }
        }

        /// <summary>
        /// The reply is read as a bool, and nothing here checks its value.
        /// </summary>
        public Task<BaseResponse<bool>> ContactUs(ContactUs contactUs) =>
            DataService.Post<bool>(BaseServiceName, "contact_us", contactUs);
    }
}
