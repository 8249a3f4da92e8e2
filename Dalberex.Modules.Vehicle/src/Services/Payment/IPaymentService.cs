/*
 * Asynchronous payment lookups for bookings: the expected invoice before booking, issued invoices
 * for a booking, driver and owner referral configurations in default and current forms, trip
 * insurance revenue packages and seasonal prices. Each member returns a Task of BaseResponse
 * around its result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Core.FE.XAM.Enums;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Payment.Models.Booking;

namespace Dalberex.Modules.Vehicle.Services.Payment
{
    public interface IPaymentService
    {
        /// <summary>
        /// Only vehicleCode and duration are required; the other arguments default to null, and
        /// isExtended, though nullable, defaults to false.
        /// </summary>
        Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode, int duration, TimeSpan? bookingTime = null, double? pickUpDistance = null, double? dropOffDistance = null, string bookFrom = null, string bookTo = null, KmPackage selectedKmPackage = null, bool? isExtended= false );

        Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode);

        /// <summary>
        /// Overload that adds a number argument before the booking code.
        /// </summary>
        Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string number,string bookingCode);

        Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations();

        Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations();

        Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations();

        Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations();

        Task<BaseResponse<InsuranceRevenuePackage>> GetTripInsuranceRevenuePackage(string vehicleCode);

        Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null, string bookTo = null);
    }
}
