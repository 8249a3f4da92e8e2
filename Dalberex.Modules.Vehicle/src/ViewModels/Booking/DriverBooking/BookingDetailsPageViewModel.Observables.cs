/*
 * Builds one observable per backend request for the booking-details page: payment methods, vehicle
 * details, booking details, invoices and owner data. Each wraps a service call that returns a
 * BaseResponse, and all of them go through the shared Load helper. The key passed along is the
 * entity's code or id, or the type name for payment methods.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    public sealed partial class BookingDetailsPageViewModel
    {
        private IObservable<MyPaymentMethods> CreateUserPaymentMethodObservables() => Load(() => _creditCardService.GetMyPaymentMethods(), nameof(MyPaymentMethods));

        private IObservable<BrowseVehicleDetails> CreateVehicleDetailsObservable(string vehicleCode) => Load(() => _vehicleService.GetVehiclesDetails(vehicleCode), vehicleCode);

        private IObservable<NormalBookingDriver> CreateBookingDetailsObservable(string bookingCode) => Load(() => _bookingService.GetDriverBookingDetails(bookingCode), bookingCode);

        private IObservable<TransactionInvoices> CreateBookingInvoicesObservable(string bookingCode) => Load(() => _paymentService.GetBookingInvoices(bookingCode), bookingCode);

        private IObservable<OwnerProfile> CreateOwnerDataObservable(string ownerId) => Load(() => _vehicleService.GetOwnerData(ownerId), ownerId);

        /// <summary>
        /// Every request passes through here to ServiceObservables.Load with the view model's
        /// Exceptions sink, so changing this helper changes error routing for all five loaders.
        /// </summary>
        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
