/*
 * Contract for the asynchronous booking operations of the vehicle module: creating and extending
 * bookings, cancelling, accepting, rejecting and expiring them, listing and reading them from the
 * driver's and the owner's side, and related lookups such as similar vehicles and earnings for a
 * distance. Every member returns a Task of BaseResponse wrapping its result, so callers await it
 * and read the payload from the response. Normal bookings and extension bookings have separate
 * members, taking a booking code or an extended booking code.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Enums.Payment;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.SimilarVehicles;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.ViewModels;

namespace Dalberex.Modules.Vehicle.Services.Booking
{
    public interface IBookingService
    {
        /// <summary>
        /// BookCars and BookCar take the same BookCommand and return the same BookingDetails type,
        /// so the compiler will not catch a call to the wrong one.
        /// </summary>
        Task<BaseResponse<BookingDetails>> BookCars(BookCommand bookCommand);

        Task<BaseResponse<BookingDetails>> BookCar(BookCommand bookCommand);

        Task<BaseResponse<string>> ExtendBooking(ExtendBookCommand bookCommand);

        /// <summary>
        /// forceCancellation defaults to false when the caller omits it.
        /// </summary>
        Task<BaseResponse<BookingCancellationResult>> CancelBooking(string bookingCode, bool forceCancellation = false);

        Task<BaseResponse<List<NormalBookingDriver>>> GetDriverBookings(BookingCriteria bookingCriteria);

        Task<BaseResponse<List<NormalBookingOwner>>> GetOwnerBookings(BookingCriteria bookingCriteria);

        Task<BaseResponse<bool>> AcceptBooking(string bookingCode);

        Task<BaseResponse<bool>> AcceptExtendedBooking(string bookingCode);

        Task<BaseResponse<BookingRejectionResult>> RejectBooking(RejectBooking rejectBooking);

        Task<BaseResponse<bool>> RejectExtendedBooking(RejectExtendedBooking rejectBooking);

        Task<BaseResponse<List<RejectionReason>>> GetBookingRejectionReasons();

        Task<BaseResponse<NormalBookingDriver>> GetDriverBookingDetails(string bookingCode);

        Task<BaseResponse<Common.Models.Booking.DriverBooking.ExtensionBookingDriver>> GetDriverExtendedBookingDetails(string extendedBookingCode);

        Task<BaseResponse<NormalBookingOwner>> GetOwnerBookingDetails(string bookingCode);

        Task<BaseResponse<Common.Models.Booking.OwnerBooking.ExtensionBookingOwner>> GetOwnerExtendedBookingDetails(string extendedBookingCode);

        Task<BaseResponse<string>> ExpireBooking(string bookingCode);

        Task<BaseResponse<bool>> ExpireExtendedBookings(string bookingCode);

        Task<BaseResponse<SimilarVehiclesResponse>> GetSimilarVehicles(SimilarVehiclesRequest vehicleRequest);

        Task<BaseResponse<bool>> UpdateBookingPaymentMethod(string bookingCode, PaymentMethods paymentMethod, string creditCardCode);

        Task<BaseResponse<DistanceAndEarnings>> CalculateEarningsForDistance(string vehicleCode, double lat, double lon);
    }
}
