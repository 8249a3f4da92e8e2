/*
 * Contract for booking-event calls: vehicle payment statistics, payment accounts, referral and
 * invitation codes, referral lists and configurations, promos, and seasonal prices. Each result
 * comes wrapped in BaseResponse. Every member except the statistics call also appears with the
 * same signature on IPaymentService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Modules.Payment.Models.Booking;
using SeasonalPriceInfo = Dalberex.Common.Models.SeasonalPriceInfo;

namespace Dalberex.Modules.Payment.Services
{
    public interface IBookingEventsService
    {
        /// <summary>
        /// Sends vehicle booking infos, each carrying a vehicle code, and gets statistics keyed by
        /// vehicle code.
        /// </summary>
        Task<BaseResponse<List<VehiclesPaymentStatistics>>> GetVehiclesPaymentStatistics(List<VehicleBookingInfoModel> vehicleBookingInfos);
        Task<BaseResponse<bool>> CreateUserAccount(CreatePaymentAccountRequest createPaymentAccountRequest);
        Task<BaseResponse<string>> GetUserReferralCode();
        Task<BaseResponse<bool>> UpdateUserInvitationCode(string invitationCode);
        Task<BaseResponse<string>> GetUserInvitationCode();
        Task<BaseResponse<List<Referral>>> GetUserPendingReferrals();
        Task<BaseResponse<List<Referral>>> GetUserActivatedReferrals();
        /// <summary>
        /// An int count of days, with no dates attached.
        /// </summary>
        Task<BaseResponse<int>> GetOwnerTotalNumberOfDaysAfterReferral();
        /// <summary>
        /// The default and current variants for each role return separate types with the same
        /// fields.
        /// </summary>
        Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations();
        Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations();
        Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations();
        Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations();
        Task<BaseResponse<bool>> ActivateUserPromoCode(PromoCodeRequest promoCodeRequest);
        /// <summary>
        /// The user type id is a plain int, matching PromoCodeRequest.UserType.
        /// </summary>
        Task<BaseResponse<List<Promo>>> GetUserPromos(int userTypeId);
        /// <summary>
        /// Both bounds of the booking range are optional strings and default to null.
        /// </summary>
        Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null, string bookTo = null);
    }
}
