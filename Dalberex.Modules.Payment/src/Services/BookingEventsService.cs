/*
 * Gives the app one entry point for the payment booking-events backend: booking statistics, user
 * payment accounts, invitation and referral codes, referral configurations, promo codes and
 * seasonal vehicle prices. Each method forwards one call to the injected IDataService, choosing
 * Get or Post and passing the base service name and an endpoint name. None of them awaits, checks
 * or alters the result; the caller gets the BaseResponse task exactly as DataService returns it.
 * The class keeps no state of its own, so calls need no particular order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Modules.Payment.Models.Booking;
using SeasonalPriceInfo = Dalberex.Common.Models.SeasonalPriceInfo;

namespace Dalberex.Modules.Payment.Services
{
    internal class BookingEventsService : BaseService, IBookingEventsService
    {
        /// <summary>
        /// The constructor passes "payment/booking_events" to BaseService, and every method below
        /// sends BaseServiceName to DataService as its first argument.
        /// </summary>
        public BookingEventsService(IDataService dataService) : base(dataService, "payment/booking_events")
        {
        }

        /// <summary>
        /// The whole list of booking infos is posted as the request payload, and the statistics
        /// list comes back inside the BaseResponse.
        /// </summary>
        public Task<BaseResponse<List<VehiclesPaymentStatistics>>> GetVehiclesPaymentStatistics(
            List<VehicleBookingInfoModel> vehicleBookingInfos)
        {
            return DataService.Post<List<VehiclesPaymentStatistics>>(BaseServiceName,
                "vehicles_payment_statistics", vehicleBookingInfos);
        }

        /// <summary>
        /// Although it takes a request object, this call goes through Get; the request and the
        /// trailing null and true are handed to DataService unchanged.
        /// </summary>
        public Task<BaseResponse<bool>> CreateUserAccount(CreatePaymentAccountRequest createPaymentAccountRequest)
        {
            return DataService.Get<bool>(BaseServiceName, "create_user_account", createPaymentAccountRequest, null, true);
        }

        public Task<BaseResponse<string>> GetUserReferralCode()
        {
            return DataService.Get<string>(BaseServiceName, "get_user_referral_code");
        }

        public Task<BaseResponse<bool>> UpdateUserInvitationCode(string invitationCode)
        {
            // The invitation code string is posted as the payload, with a null and a list holding
            // 12 as the remaining arguments.
            return DataService.Post<bool>(BaseServiceName, "update_user_invitation_code", invitationCode, null,
                new List<int> {12});
        }

        public Task<BaseResponse<string>> GetUserInvitationCode()
        {
            return DataService.Get<string>(BaseServiceName, "get_user_invitation_code");
        }

        public Task<BaseResponse<List<Referral>>> GetUserPendingReferrals()
        {
            return DataService.Get<List<Referral>>(BaseServiceName, "get_user_pending_referrals");
        }
        
        public Task<BaseResponse<List<Referral>>> GetUserActivatedReferrals()
        {
            return DataService.Get<List<Referral>>(BaseServiceName, "get_user_activated_referrals");
        }

        public Task<BaseResponse<int>> GetOwnerTotalNumberOfDaysAfterReferral()
        {
            return DataService.Get<int>(BaseServiceName, "get_owner_total_number_of_days_after_referral");
        }
        
        public Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations()
        {
            return DataService.Get<List<DriverReferralConfig>>(BaseServiceName, "Get_default_driver_referral_configurations");
        }

        public Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations()
        {
            return DataService.Get<List<DriverCurrentReferralConfig>>(BaseServiceName, "Get_current_driver_referral_configurations");
        }

        public Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations()
        {
            return DataService.Get<List<OwnerReferralConfig>>(BaseServiceName, "Get_default_owner_referral_configurations");
        }

        public Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations()
        {
            return DataService.Get<List<OwnerCurrentReferralConfig>>(BaseServiceName, "Get_current_owner_referral_configurations");
        }

        public Task<BaseResponse<bool>> ActivateUserPromoCode(PromoCodeRequest promoCodeRequest)
        {
            return DataService.Post<bool>(BaseServiceName, "activate_user_promo_code", promoCodeRequest);
        }

        public Task<BaseResponse<List<Promo>>> GetUserPromos(int userTypeId)
        {
            // The user type id travels inside an anonymous object whose property is named
            // userTypeId.
            return DataService.Get<List<Promo>>(BaseServiceName, "get_user_promos", new {userTypeId = userTypeId});
        }

        /// <summary>
        /// Both dates are plain strings and default to null; a call with no arguments still sends
        /// an object with bookFrom and bookTo set to null.
        /// </summary>
        public Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null, string bookTo = null)
        {
            return DataService.Get<SeasonalPriceInfo>(BaseServiceName, "get_seasonal_price_vehicle", new
            {
                bookFrom,
                bookTo
            });
        }
    }
}
