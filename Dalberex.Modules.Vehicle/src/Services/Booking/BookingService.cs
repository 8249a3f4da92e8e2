/*
 * Wraps the vehicle booking endpoints as one-line calls on the inherited DataService, and each
 * call returns a task of BaseResponse. Command and criteria objects are sent as they are, while
 * single codes are wrapped in anonymous objects whose property names become the payload fields.
 * Writes and lists go through Post, and detail lookups, expiry and the payment update go through
 * Get. Several calls also give DataService a list of endpoint codes as expected responses. The
 * methods keep no state of their own, so they can be called in any order.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums.Payment;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.SimilarVehicles;
using Dalberex.Modules.Vehicle.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.Services.Booking
{
    public class BookingService : BaseService, IBookingService
    {
        /// <summary>
        /// Fixes the base service name, so every action below is resolved relative to
        /// "vehicle/booking".
        /// </summary>
        public BookingService(IDataService dataService)
        : base(dataService: dataService, serviceName: "vehicle/booking")
        {

        }

        /// <summary>
        /// Posts to the same "book" action as BookCar but passes only the three booking and license
        /// codes as expected responses, leaving out the subscription codes.
        /// </summary>
        public Task<BaseResponse<BookingDetails>> BookCars(BookCommand bookCommand) =>
            DataService.Post<BookingDetails>(BaseServiceName, "book", bookCommand, expectedResponses: new List<int>
                   {
                       (int)Endpoints.VehicleIsAlreadyBookedForSelectedPeriod,
                       (int)Endpoints.VehicleWasNotFound,
                       (int)Endpoints.YourDriverLicensIsExpiredOrWasNotFound,
                   });

        /// <summary>
        /// Uses the same "book" action as BookCars and adds the four subscription codes to the
        /// expected responses, seven codes in all.
        /// </summary>
        public Task<BaseResponse<BookingDetails>> BookCar(BookCommand bookCommand) =>
            DataService.Post<BookingDetails>(BaseServiceName, "book", bookCommand, expectedResponses: new List<int>
                   {
                       (int)Endpoints.VehicleIsAlreadyBookedForSelectedPeriod,
                       (int)Endpoints.VehicleWasNotFound,
                       (int)Endpoints.YourDriverLicensIsExpiredOrWasNotFound,
                       (int)Endpoints.SubscriptionIsNotAvailableInYourLocation,
                       (int)Endpoints.SubscriptionLimitReached,
                       (int)Endpoints.SubscriptionIsNotValid,
                       (int)Endpoints.SubscriptionIsNotValidForSelectedPeriod
                   });

        /// <summary>
        /// Passes the same seven expected codes as BookCar, but its response payload is a plain
        /// string rather than BookingDetails.
        /// </summary>
        public Task<BaseResponse<string>> ExtendBooking(ExtendBookCommand bookCommand) =>
         DataService.Post<string>(BaseServiceName, "extend_booking", bookCommand, expectedResponses: new List<int>
                   {
                       (int)Endpoints.VehicleIsAlreadyBookedForSelectedPeriod,
                       (int)Endpoints.VehicleWasNotFound,
                       (int)Endpoints.YourDriverLicensIsExpiredOrWasNotFound,
                       (int)Endpoints.SubscriptionIsNotAvailableInYourLocation,
                       (int)Endpoints.SubscriptionLimitReached,
                       (int)Endpoints.SubscriptionIsNotValid,
                       (int)Endpoints.SubscriptionIsNotValidForSelectedPeriod
                   });

        /// <summary>
        /// forceCancellation defaults to false and is sent with the code as ForceCancellation; this
        /// call passes no expected codes.
        /// </summary>
        public Task<BaseResponse<BookingCancellationResult>> CancelBooking(string bookingCode, bool forceCancellation = false) =>
            DataService.Post<BookingCancellationResult>(BaseServiceName, "cancel_booking", new
            {
                BookingCode = bookingCode,
                ForceCancellation = forceCancellation
            });

        /// <summary>
        /// The driver and owner lists send the same BookingCriteria body and differ only in action
        /// name and result item type.
        /// </summary>
        public Task<BaseResponse<List<NormalBookingDriver>>> GetDriverBookings(BookingCriteria bookingCriteria) =>
            DataService.Post<List<NormalBookingDriver>>(BaseServiceName, "driver_bookings", bookingCriteria);

        public Task<BaseResponse<List<NormalBookingOwner>>> GetOwnerBookings(BookingCriteria bookingCriteria) =>
           DataService.Post<List<NormalBookingOwner>>(BaseServiceName, "owner_bookings", bookingCriteria);

        /// <summary>
        /// Sends the code under BookingCode, while AcceptExtendedBooking sends its code under
        /// ExtendedBookCode. These anonymous property names are what the payload carries, so
        /// renaming them changes the request.
        /// </summary>
        public Task<BaseResponse<bool>> AcceptBooking(string bookingCode) =>
            DataService.Post<bool>(BaseServiceName, "accept_booking", new
            {
                BookingCode = bookingCode
            });

        public Task<BaseResponse<bool>> AcceptExtendedBooking(string bookingCode) =>
            DataService.Post<bool>(BaseServiceName, "accept_extended_booking", new
            {
                ExtendedBookCode = bookingCode
            });

        /// <summary>
        /// The reject pair posts command objects instead of anonymous ones; a normal rejection
        /// returns a BookingRejectionResult, while the extension variant yields only a bool.
        /// </summary>
        public Task<BaseResponse<BookingRejectionResult>> RejectBooking(RejectBooking rejectBooking) =>
          DataService.Post<BookingRejectionResult>(BaseServiceName, "reject_booking", rejectBooking);

        public Task<BaseResponse<bool>> RejectExtendedBooking(RejectExtendedBooking rejectBooking) =>
         DataService.Post<bool>(BaseServiceName, "reject_extended_booking", rejectBooking);

        /// <summary>
        /// Takes no parameters and passes cache: true, so every call asks for the same cacheable
        /// resource.
        /// </summary>
        public Task<BaseResponse<List<RejectionReason>>> GetBookingRejectionReasons() =>
            DataService.Get<List<RejectionReason>>(BaseServiceName, "booking_rejection_reasons", cache: true);

        /// <summary>
        /// All four detail getters pass cache: true with DataSource.Remote. Driver and owner
        /// variants differ in action name and result type, and the extended variants send
        /// ExtendedBookCode instead of BookingCode. The extended result types come from the Common
        /// models namespace, not from this module's models.
        /// </summary>
        public Task<BaseResponse<NormalBookingDriver>> GetDriverBookingDetails(string bookingCode) =>
            DataService.Get<NormalBookingDriver>(BaseServiceName, "driver_booking_details", new
            {
                BookingCode = bookingCode,
            }, cache: true, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        public Task<BaseResponse<Common.Models.Booking.DriverBooking.ExtensionBookingDriver>> GetDriverExtendedBookingDetails(string extendedBookingCode) =>
           DataService.Get<Common.Models.Booking.DriverBooking.ExtensionBookingDriver>(BaseServiceName, "driver_extended_booking_details", new
           {
               ExtendedBookCode = extendedBookingCode,
           }, cache: true, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        public Task<BaseResponse<NormalBookingOwner>> GetOwnerBookingDetails(string bookingCode) =>
            DataService.Get<NormalBookingOwner>(BaseServiceName, "owner_booking_details", new
            {
                BookingCode = bookingCode,
            }, cache: true, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        public Task<BaseResponse<Common.Models.Booking.OwnerBooking.ExtensionBookingOwner>> GetOwnerExtendedBookingDetails(string extendedBookingCode) =>
         DataService.Get<Common.Models.Booking.OwnerBooking.ExtensionBookingOwner>(BaseServiceName, "owner_extended_booking_details", new
         {
             ExtendedBookCode = extendedBookingCode,
         }, cache: true, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        /// <summary>
        /// Expiry goes through Get with DataSource.Remote and no cache flag. For the same
        /// BookingCode field, ExpireBooking returns a string, while ExpireExtendedBookings returns
        /// a bool.
        /// </summary>
        public Task<BaseResponse<string>> ExpireBooking(string bookingCode) =>
            DataService.Get<string>(BaseServiceName, "expire_booking", new
            {
                BookingCode = bookingCode,
            }, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        public Task<BaseResponse<bool>> ExpireExtendedBookings(string bookingCode) =>
            DataService.Get<bool>(BaseServiceName, "expire_extended_bookings", new
            {
                BookingCode = bookingCode,
            }, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        public Task<BaseResponse<SimilarVehiclesResponse>> GetSimilarVehicles(SimilarVehiclesRequest vehicleRequest) =>
            DataService.Post<SimilarVehiclesResponse>(BaseServiceName, "similar_cars", vehicleRequest);

        /// <summary>
        /// Sent via Get. The PaymentMethods enum value goes out as PaymentMethodID, and
        /// creditCardCode goes out as PaymentMethodCode.
        /// </summary>
        public Task<BaseResponse<bool>> UpdateBookingPaymentMethod(string bookingCode, PaymentMethods paymentMethod, string creditCardCode) =>
             DataService.Get<bool>(BaseServiceName, "update_booking_payment_method", new
             {
                 BookingCode = bookingCode,
                 PaymentMethodID = paymentMethod,
                 PaymentMethodCode = creditCardCode
             }, dataSource: Core.FE.XAM.Enums.DataSource.Remote);

        /// <summary>
        /// Unlike the expression-bodied members, this method awaits the post and returns the
        /// response unchanged. CanNotCalculateEarningsForSuchGeolocation is its only expected code.
        /// </summary>
        public async Task<BaseResponse<DistanceAndEarnings>> CalculateEarningsForDistance(string vehicleCode, double lat, double lon)
        {
            BaseResponse<DistanceAndEarnings> result = await DataService.Post<DistanceAndEarnings>(BaseServiceName, "earnings_with_distance", new
            {
                VehicleCode = vehicleCode,
                Latitude = lat,
                Longitude = lon,
            },
                expectedResponses: new List<int> { (int)Endpoints.CanNotCalculateEarningsForSuchGeolocation });
            return result;
        }
    }
}
