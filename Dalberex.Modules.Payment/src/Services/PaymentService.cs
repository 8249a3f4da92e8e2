/*
 * Wraps remote payment, invoice, booking, referral and promo endpoints. Each method builds an
 * anonymous parameter object, or passes a request object or string, and forwards it to
 * IDataService Get or Post, returning the resulting BaseResponse task. Calls either use this
 * service's BaseServiceName or name another route directly, such as 'identity', 'vehicle',
 * 'vehicle/booking', 'payment/configurations' or 'payment/booking_events'. The only state held
 * here is the injected user settings manager. The transaction, expected-earnings and
 * expected-invoice calls await it for the current user's phone number before sending the request,
 * so those three cannot start until the settings are available.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Booking.OwnerBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Payment.Models.Booking;
using SeasonalPriceInfo = Dalberex.Common.Models.SeasonalPriceInfo;

namespace Dalberex.Modules.Payment.Services
{
    /// <summary>
    /// Holds no field but the settings manager, so its calls do not depend on each other and need
    /// no particular order.
    /// </summary>
    public class PaymentService : BaseService, IPaymentService
    {
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// Hands the data service to the base class together with the 'payment/transactions' route.
        /// </summary>
        public PaymentService(IDataService dataService, IUserSettingsManager userSettingsManager) : base(dataService
            , "payment/transactions")
        {
            _userSettingsManager = userSettingsManager;
        }

        /// <summary>
        /// Posts to the 'identity' route rather than this service's route. The back image and issue
        /// date default to empty strings, so omitting them sends empty strings, not null.
        /// </summary>
        public Task<BaseResponse<bool>> UpdateCriminalRecord(string scannedCopyImageCode, string scannedBackImageCode = "", string issueDate = "")
        {
            var updateCriminalRecordRequestParams = new
            {
                ScannedCopyImageCode = scannedCopyImageCode,
                ScannedBackImageCode = scannedBackImageCode,
                IssueDate = issueDate
            };
            return DataService.Post<bool>("identity", "update_criminal_record", updateCriminalRecordRequestParams);
        }

        /// <summary>
        /// The settings lookup must finish before the request can be built, and it must yield a
        /// non-null settings object, because MobilePhoneNumber is read from it directly.
        /// </summary>
        public async Task<BaseResponse<PaymentTransactions>> GetTransactions()
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<PaymentTransactions>(BaseServiceName, "account_transactions",
                new
                {
                    MobilePhoneNumber = user.MobilePhoneNumber
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns Get's task without awaiting it. The lookup is keyed by the payment number alone
        /// and attaches no user data.
        /// </summary>
        public Task<BaseResponse<PaymentDetails>> GetPaymentDetails(string paymentNumber)
        {
            return DataService.Get<PaymentDetails>(BaseServiceName, "payment_details",
                new
                {
                    PaymentNumber = paymentNumber
                });
        }

        public Task<BaseResponse<InvoiceDetails>> GetInvoiceDetails(string invoiceNumber)
        {
            return DataService.Get<InvoiceDetails>(BaseServiceName, "invoice_details",
                new
                {
                    InvoiceNumber = invoiceNumber
                });
        }

        /// <summary>
        /// Same phone-number lookup as GetTransactions, but this request asks for
        /// DataSource.CacheAndDataThenExpire, while GetTransactions leaves the data source unset.
        /// </summary>
        public async Task<BaseResponse<List<ExpectedEarnings>>> GetExpectedEarnings()
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<List<ExpectedEarnings>>(BaseServiceName, "expected_earnings",
                new
                {
                    MobilePhoneNumber = user.MobilePhoneNumber
                }, dataSource: DataSource.CacheAndDataThenExpire)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Every argument after duration is optional and is forwarded unchanged, so unset ones
        /// arrive as null. The duration is sent as BookingDuration, which differs from the
        /// BookDuration that TransactionsService sends to the same action.
        /// </summary>
        public async Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode
            , int duration
            , TimeSpan? bookingTime = null
            , double? pickuUpDistance = null
            , double? dropOffDistance = null
            , string bookFrom = null
            , string bookTo = null)
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<ExpectedBookingInvoice>(BaseServiceName, "booking_expected_invoice",
                    new
                    {
                        MobilePhoneNumber = user.MobilePhoneNumber,
                        VehicleCode = vehicleCode,
                        BookingDuration = duration,
                        BookingTime = bookingTime,
                        PickUpDistance = pickuUpDistance,
                        DropOffDistance = dropOffDistance,
                        BookFrom = bookFrom,
                        BookTo = bookTo
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// First of two overloads for the 'booking_invoices' action. This one sends only the
        /// booking code, with no phone number.
        /// </summary>
        public Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode)
        {
            return DataService.Get<TransactionInvoices>(BaseServiceName, "booking_invoices",
                new
                {
                    BookingCode = bookingCode
                });
        }

        public Task<BaseResponse<CreditNote>> GetCreditNoteDetails(string creditNoteNumber)
        {
            return DataService.Get<CreditNote>(BaseServiceName, "credit_note_details",
                new
                {
                    CreditNoteNumber = creditNoteNumber
                });
        }

        /// <summary>
        /// The caller-supplied number is sent as MobilePhoneNumber unchanged, and no user settings
        /// are read. This differs from TransactionsService.GetBookingInvoices, which looks the
        /// number up itself.
        /// </summary>
        public Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string number, string bookingCode)
        {
            return DataService.Get<TransactionInvoices>(BaseServiceName, "booking_invoices",
                new
                {
                    MobilePhoneNumber = number,
                    BookingCode = bookingCode
                });
        }

        /// <summary>
        /// Booking lookups go to the 'vehicle/booking' route. The hostNumber argument travels under
        /// the BookingCode property, and each call asks for CacheAndDataThenExpire with
        /// allowedStatusCodes set explicitly to null.
        /// </summary>
        public Task<BaseResponse<BookingDriver>> GetDriverBookingDetails(string hostNumber)
        {
            return DataService.Get<BookingDriver>("vehicle/booking", "driver_booking_details",
                new
                {
                    BookingCode = hostNumber
                }, dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        /// <summary>
        /// The extended variants key the request by ExtendedBookingCode instead of BookingCode.
        /// </summary>
        public Task<BaseResponse<ExtensionBookingDriver>> GetDriverExtendedBookingDetails(string extendedBookingCode)
        {
            return DataService.Get<ExtensionBookingDriver>("vehicle/booking", "driver_extended_booking_details",
                new
                {
                    ExtendedBookingCode = extendedBookingCode
                }, dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        /// <summary>
        /// Mirrors GetDriverBookingDetails but calls the owner action; hostNumber is again sent as
        /// BookingCode.
        /// </summary>
        public Task<BaseResponse<BookingOwner>> GetOwnerBookingDetails(string hostNumber)
        {
            return DataService.Get<BookingOwner>("vehicle/booking", "owner_booking_details",
                new
                {
                    BookingCode = hostNumber
                }, dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        public Task<BaseResponse<ExtensionBookingOwner>> GetOwnerExtendedBookingDetails(string extendedBookingCode)
        {
            return DataService.Get<ExtensionBookingOwner>("vehicle/booking", "owner_extended_booking_details",
                new
                {
                    ExtendedBookingCode = extendedBookingCode
                }, dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        /// <summary>
        /// Reads from 'payment/configurations' with no parameter object, using Get's default
        /// options.
        /// </summary>
        public Task<BaseResponse<List<Setting>>> GetSettings()
        {
            return DataService.Get<List<Setting>>("payment/configurations", "settings");
        }

        /// <summary>
        /// The list is read from the get_vehicles_depreciation action on the 'vehicle' route,
        /// cached like the booking lookups.
        /// </summary>
        public Task<BaseResponse<List<VehicleFinancialSummary>>> GetVehiclesFinancialSummaries()
        {
            return DataService.Get<List<VehicleFinancialSummary>>("vehicle",
                "get_vehicles_depreciation", dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        /// <summary>
        /// Uses this service's own route with the get_owner_incentive_details action and the same
        /// cached data source.
        /// </summary>
        public Task<BaseResponse<List<OwnerProfitDetails>>> GetOwnerProfitDetails()
        {
            return DataService.Get<List<OwnerProfitDetails>>(BaseServiceName,
                "get_owner_incentive_details", dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        public Task<BaseResponse<List<PriceCategory>>> GetPriceCategories()
        {
            return DataService.Get<List<PriceCategory>>("vehicle",
                "price_categories");
        }

        /// <summary>
        /// Sends the request object through Get, not Post, as the parameter object, with the cached
        /// data source and null allowedStatusCodes.
        /// </summary>
        public Task<BaseResponse<bool>> CreateUserAccount(CreatePaymentAccountRequest createPaymentAccountRequest)
        {
            return DataService.Get<bool>("payment/booking_events",
                "create_user_account", createPaymentAccountRequest, dataSource: DataSource.CacheAndDataThenExpire, allowedStatusCodes: null);
        }

        /// <summary>
        /// From here on, several calls use positional arguments: after the route and action come
        /// the parameter object (null here), a second null argument, false, and then
        /// CacheAndDataThenExpire. Reordering them changes which parameter each value fills.
        /// </summary>
        public Task<BaseResponse<string>> GetUserReferralCode()
        {
            return DataService.Get<string>("payment/booking_events",
                "get_user_referral_code", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        /// <summary>
        /// Posts the invitation code string itself as the body, not wrapped in an object, and
        /// passes an expectedResponses list whose single entry is 12.
        /// </summary>
        public Task<BaseResponse<bool>> UpdateUserInvitationCode(string invitationCode)
        {
            return DataService.Post<bool>("payment/booking_events",
                "update_user_invitation_code", invitationCode, expectedResponses: new List<int>
                {
                    12
                });
        }
        
        public Task<BaseResponse<string>> GetUserInvitationCode()
        {
            return DataService.Get<string>("payment/booking_events",
                "get_user_invitation_code", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        public Task<BaseResponse<List<Referral>>> GetUserPendingReferrals()
        {
            return DataService.Get<List<Referral>>("payment/booking_events",
                "get_user_pending_referrals", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        public Task<BaseResponse<List<Referral>>> GetUserActivatedReferrals()
        {
            return DataService.Get<List<Referral>>("payment/booking_events",
                "get_user_activated_referrals", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        public Task<BaseResponse<int>> GetOwnerTotalNumberOfDaysAfterReferral()
        {
            return DataService.Get<int>("payment/booking_events",
                "get_owner_total_number_of_days_after_referral", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        /// <summary>
        /// The four configuration actions begin with a capital 'Get_', unlike the lowercase actions
        /// elsewhere, and are sent exactly as written.
        /// </summary>
        public Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations()
        {
            return DataService.Get<List<DriverReferralConfig>>("payment/booking_events",
                "Get_default_driver_referral_configurations", null, null, false, DataSource.CacheAndDataThenExpire);
        }
        
        public Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations()
        {
            return DataService.Get<List<DriverCurrentReferralConfig>>("payment/booking_events",
                "Get_current_driver_referral_configurations", null, null, false, DataSource.CacheAndDataThenExpire);
        }
        
        public Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations()
        {
            return DataService.Get<List<OwnerReferralConfig>>("payment/booking_events",
                "Get_default_owner_referral_configurations", null, null, false, DataSource.CacheAndDataThenExpire);
        }
        
        public Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations()
        {
            return DataService.Get<List<OwnerCurrentReferralConfig>>("payment/booking_events",
                "Get_current_owner_referral_configurations", null, null, false, DataSource.CacheAndDataThenExpire);
        }

        /// <summary>
        /// Uses Post with the request object and Post's default options, so unlike the neighbouring
        /// reads no cached data source is chosen.
        /// </summary>
        public Task<BaseResponse<bool>> ActivateUserPromoCode(PromoCodeRequest promoCodeRequest)
        {
            return DataService.Post<bool>("payment/booking_events",
                "activate_user_promo_code", promoCodeRequest);
        }

        /// <summary>
        /// Here the first positional slot carries the UserTypeId object, so only the next slot is
        /// null before false and the data source.
        /// </summary>
        public Task<BaseResponse<List<Promo>>> GetUserPromos(int userTypeId)
        {
            return DataService.Get<List<Promo>>("payment/booking_events",
                "get_user_promos", new
                {
                    UserTypeId = userTypeId
                }, null, false, DataSource.CacheAndDataThenExpire);
        }
        
        /// <summary>
        /// Both dates are optional and are sent as given, or null when omitted. The result type is
        /// the Dalberex.Common.Models SeasonalPriceInfo selected by the alias at the top.
        /// </summary>
        public Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null
            ,string bookTo = null)
        {
            return DataService.Get<SeasonalPriceInfo>("payment/booking_events",
                "get_seasonal_price_vehicle", new
                {
                    BookFrom = bookFrom,
                    BookTo = bookTo
                }, null, false, DataSource.CacheAndDataThenExpire);
        }
    }
}
