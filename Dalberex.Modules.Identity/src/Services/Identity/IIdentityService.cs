/*
 * Contract for the module's identity calls: sign-up, verification, login and role switching,
 * password flows, profile and document updates, ratings, settings and lookup data. It extends
 * IBaseService and the common identity interface, so one implementation can be registered under
 * both. Results come wrapped in BaseResponse, except for the two social-profile lookups.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Controls;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.HelpCenter;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using ContactUs = Dalberex.Modules.Identity.Models.ContactUs;
using RatingAndReview = Dalberex.Modules.Identity.Models.RatingAndReview;
using RatingCriteria = Dalberex.Modules.Identity.Models.RatingCriteria;

namespace Dalberex.Modules.Identity.Services.Identity
{
    public interface IIdentityService : IBaseService, Common.Services.Identity.IIdentityService
    {
        #region Methods to send api request
        Task<BaseResponse<SignUpResponse>> SignUp(SignUpRequest signUpRequest);
        Task<BaseResponse<SignUpResponse>> SignUp2(SignUpRequest signUpRequest);
        Task<BaseResponse<Response>> AcceptTermsAndConditions();
        Task<BaseResponse<Response>> PreRegister(PreRegisterRequest preRegisterRequest);
        /// <summary>
        /// ILoginManager.Login takes these same three arguments plus an optional role and pairs its
        /// result with a LoginStatus.
        /// </summary>
        Task<BaseResponse<Response>> Login(string username, string userCountry, string password);
        /// <summary>
        /// The role is passed as a string, not a UserRole; uberDriverId defaults to null when
        /// omitted.
        /// </summary>
        Task<BaseResponse<Response>> SwitchRole(string newRole, string uberDriverId = null);
        Task<BaseResponse<bool>> IsMultipleRolesAllowed();
        Task<BaseResponse<Response>> SendVerificationEmail(string userId);
        Task<BaseResponse<Response>> SendVerificationSms(string userId);
        /// <summary>
        /// Unlike SendVerificationSms, this takes a phone number and country code instead of a user
        /// id, as does VerifyPhoneNumber2.
        /// </summary>
        Task<BaseResponse<Response>> SendVerificationSms2(string phoneNumber, string countryCode);
        Task<BaseResponse<Response>> VerifyEmail(string userId, string code);
        Task<BaseResponse<Response>> VerifyPhoneNumber(string userId, string code);
        Task<BaseResponse<Response>> VerifyPhoneNumber2(string phoneNumber, string code, string countryCode);
        /// <summary>
        /// Returns a bool result rather than a Response, unlike the SMS route.
        /// </summary>
        Task<BaseResponse<bool>> VerificationCall(string phoneNumber, string countryCode);
        Task<BaseResponse<Response>> SendForgotPassword(string email);
        /// <summary>
        /// Takes the current password alongside the new one, unlike SendForgotPassword, which takes
        /// only an email.
        /// </summary>
        Task<BaseResponse<Response>> ResetPassword(string currentPassword, string newPassword);
        Task<BaseResponse<string>> GetUserImage(string accountNumber);
        Task<BaseResponse<ExtraInfo>> GetExtraInfo(string userId);
        Task<BaseResponse<RatingAndReview>> GetRevieweeRatingsAndReviews(RatingCriteria ratingCriteria);
        Task<BaseResponse<OwnerProfile>> GetOwnerProfile(string userId);
        Task<BaseResponse<int>> GetOwnerCompletedTrips(string userId);
        Task<BaseResponse<int>> GetOwnerOverallStatus(string userId);
        Task<BaseResponse<DriverProfile>> GetDriverProfile(string userId);
        Task<BaseResponse<int>> GetDriverOverallStatus(string userId);
        Task<BaseResponse<Response>> UpdateUserProfilePicture(string imageCode);
        Task<BaseResponse<Response>> UpdateNationalId(UpdateNationalId updateNationalId);
        Task<BaseResponse<bool>> UpdateExtraInfo(UpdateExtraInfoModel updateExtraInfoModel);
        Task<BaseResponse<Response>> UpdateOwnerProfile(OwnerRequest ownerProfile);
        Task<BaseResponse<Response>> UpdateDriverProfile(DriverRequest driverProfile);
        Task<BaseResponse<Response>> UpdateUberProfileDetails(UpdateUberProfileDetails updateUberProfileDetails);
        Task<BaseResponse<Response>> UpdateDrivingLicense(DrivingLicense licenseNumber);
        /// <summary>
        /// Both scan image codes are required; issueDate is an optional string that defaults to
        /// null.
        /// </summary>
        Task<BaseResponse<Response>> UpdateCriminalRecord(string scannedCopyImageCode, string scannedBackImageCode, string issueDate = null);
        Task<BaseResponse<Response>> UpdateResidency(Residency residency);
        /// <summary>
        /// Pairs the PaymentMethods choice with a credit-card code.
        /// </summary>
        Task<BaseResponse<Response>> UpdateUserPaymentMethod(PaymentMethods paymentMethod, string creditCardCode);
        Task<BaseResponse<Response>> RateReviewUser(ReviewUser reviewUser);
        Task<BaseResponse<ApplicationVersionResponse>> CheckApplicationVersion();
        Task<BaseResponse<List<Setting>>> GetSettings();
        Task<BaseResponse<CityArea>> GetCityAreaDetails(string cityCode, string areaCode);
        Task<BaseResponse<CityAreas>> GetCitiesWithAreasDetails();
        Task<BaseResponse<Country>> GetCountryDetails(string countryCode);
        Task<BaseResponse<List<PriceCategory>>> GetPriceCategories();
        Task<BaseResponse<string>> GetBlobStorageKey();
        Task<BaseResponse<List<OwnerTier>>> GetTiers();
        /// <summary>
        /// This method and GetLinkedInProfileAsync return the profile directly, not wrapped in
        /// BaseResponse, and take an access token.
        /// </summary>
        Task<FacebookProfile> GetFacebookProfileAsync(string accessToken);
        Task<LinkedInProfile> GetLinkedInProfileAsync(string accessToken);
        /// <summary>
        /// ContactUs resolves to the module's own model through the alias at the top of the file.
        /// </summary>
        Task<BaseResponse<bool>> ContactUs(ContactUs contactUs);
        #endregion
    }
}
