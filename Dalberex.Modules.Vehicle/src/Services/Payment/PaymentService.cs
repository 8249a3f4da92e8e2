/*
 * Builds request objects and forwards them through the inherited DataService to remote endpoints
 * for booking invoices, referral configurations, trip insurance revenue packages and seasonal
 * vehicle prices. The invoice lookups that take no phone number first read the user's settings, so
 * the stored mobile phone number travels with the request. The invoice and insurance calls use the
 * base name given to the base constructor. The referral and seasonal calls name
 * payment/booking_events themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Payment.Models.Booking;


namespace Dalberex.Modules.Vehicle.Services.Payment
{
    /// <summary>
    /// Relies on BaseService for DataService and BaseServiceName; every method here wraps exactly
    /// one remote call.
    /// </summary>
    public class PaymentService : BaseService, IPaymentService
    {
        /// <summary>
        /// Supplies the mobile phone number that the settings-based invoice lookups attach to their
        /// requests.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;

        /// <summary>
        /// Sets BaseServiceName to payment/transactions, which the invoice and insurance methods
        /// reuse.
        /// </summary>
        public PaymentService(IDataService dataService, IUserSettingsManager userSettingsManager) : base(dataService,
            "payment/transactions")
        {
            _userSettingsManager = userSettingsManager;
        }
        

        /// <summary>
        /// Requests the invoice a booking would produce for these inputs; optional parameters are
        /// forwarded even when null, and isExtended defaults to false rather than null.
        /// </summary>
        public async Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode,
            int duration, TimeSpan? bookingTime = null, double? pickUpDistance = null, double? dropOffDistance = null,
            string bookFrom = null, string bookTo = null, KmPackage selectedKmPackage = null, bool? isExtended= false )
        {
            // Awaited before the request is built because the phone number is one of its members.
            var settings = await _userSettingsManager.GetSettings();
            
            object paymentInvoiceRequest;
            // A null package takes the else branch, since reading KmPercentage on it would throw
            // NullReferenceException; with a package, its KmPercentage, DiscountPercentage and
            // TotalKm become members of the same names.
            if (selectedKmPackage != null)
            {
                paymentInvoiceRequest = new { settings.MobilePhoneNumber, vehicleCode, duration, bookingTime , pickUpDistance, dropOffDistance, bookFrom , bookTo , selectedKmPackage.KmPercentage, selectedKmPackage.DiscountPercentage, selectedKmPackage.TotalKm  ,isExtended };
            }

            else
            {
                paymentInvoiceRequest = new { settings.MobilePhoneNumber, vehicleCode, duration, bookingTime , pickUpDistance, dropOffDistance, bookFrom , bookTo , isExtended };
            }
            // ConfigureAwait(false) lets the continuation run off the captured context, which is
            // harmless here because it only returns the response.
            var response = await DataService.Get<ExpectedBookingInvoice>(BaseServiceName, "booking_expected_invoice"
                    , paymentInvoiceRequest, null, true, DataSource.Remote)
                .ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Sends the stored phone number under the member name number, whereas the expected-invoice
        /// request carries it as MobilePhoneNumber.
        /// </summary>
        public async Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode)
        {
            var settings = await _userSettingsManager.GetSettings();

            var response = await DataService.Get<TransactionInvoices>(BaseServiceName,
                    "booking_invoices"
                    , new
                    {
                        number = settings.MobilePhoneNumber,
                        bookingCode = bookingCode
                    }, null, true, DataSource.Remote)
                .ConfigureAwait(false);

            return response;
        }
        /// <summary>
        /// Same endpoint and request shape as the one-argument overload, but the caller supplies
        /// the number and no settings lookup happens.
        /// </summary>
        public async Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string number,string bookingCode)
        {
            var response = await DataService.Get<TransactionInvoices>(BaseServiceName, "booking_invoices"
                    , new
                    {
                        number = number,
                        bookingCode = bookingCode
                    }, null, true, DataSource.Remote)
                .ConfigureAwait(false);
            return response;
        }


        /// <summary>
        /// The four referral lookups send no request data and pass false where the invoice and
        /// trip-detail calls pass true.
        /// </summary>
        public Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations()
            => DataService.Get<List<DriverReferralConfig>>(
                "payment/booking_events", "Get_default_driver_referral_configurations", null, null, false, DataSource.Remote);



        public Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations()
            => DataService.Get<List<DriverCurrentReferralConfig>>(
                "payment/booking_events", "Get_current_driver_referral_configurations" , null, null, false, DataSource.Remote);
        
        public Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations()
            => DataService.Get<List<OwnerReferralConfig>>(
                "payment/booking_events", "Get_default_owner_referral_configurations" , null, null, false, DataSource.Remote);
        
        public Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations()
            => DataService.Get<List<OwnerCurrentReferralConfig>>(
                "payment/booking_events", "Get_current_owner_referral_configurations", null, null, false, DataSource.Remote);

        /// <summary>
        /// Uses BaseServiceName with the vehicle code as the only request member.
        /// </summary>
        public Task<BaseResponse<InsuranceRevenuePackage>> GetTripInsuranceRevenuePackage(string vehicleCode)
            => DataService.Get<InsuranceRevenuePackage>(
                BaseServiceName, "get_trip_insurance_revenue_package" , new { vehicleCode }, null, false, DataSource.Remote);

        /// <summary>
        /// Both dates are optional strings passed through as given, so null values still appear in
        /// the request object.
        /// </summary>
        public Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null, string bookTo = null)
            => DataService.Get<SeasonalPriceInfo>(
                "payment/booking_events", "get_seasonal_price_vehicle", new { bookFrom, bookTo}, null, false, DataSource.Remote);
        

    }
}
