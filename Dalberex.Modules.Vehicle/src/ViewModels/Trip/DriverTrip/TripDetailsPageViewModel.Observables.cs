/*
 * Holds the trip details page's cached loaders and its back-navigation hook. Each loader wraps one
 * service call in ServiceObservables.Load, keyed by the code or id it sends. Blank keys yield
 * defaults without a request, and failures go to Exceptions.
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
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel
    {
        /// <summary>
        /// After the base handling, Initialize runs again only when the page is reached by going
        /// back. Other navigation modes do nothing more here.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                Initialize(parameters);
            }
        }

        /// <summary>
        /// Keyed by the constant nameof text, so this request always runs.
        /// </summary>
        private IObservable<MyPaymentMethods> CreateUserPaymentMethodObservables() => Load(() => _creditCardService.GetMyPaymentMethods(), nameof(MyPaymentMethods));

        private IObservable<DriverTripDetails> CreateTripDetailsObservable(string tripCode) => Load(() => _tripService.DriverTripDetails(tripCode), tripCode);

        private IObservable<BrowseVehicleDetails> CreateVehicleDetailsObservable(string vehicleCode) => Load(() => _vehicleService.GetVehiclesDetails(vehicleCode), vehicleCode);

        /// <summary>
        /// Keyed by the booking code, so booking details and invoices stay default until a
        /// non-blank code is passed.
        /// </summary>
        private IObservable<NormalBookingDriver> CreateBookingDetailsObservable(string bookingCode) => Load(() => _bookingService.GetDriverBookingDetails(bookingCode), bookingCode);

        private IObservable<TransactionInvoices> CreateBookingInvoicesObservable(string bookingCode) => Load(() => _paymentService.GetBookingInvoices(bookingCode), bookingCode);

        /// <summary>
        /// Keyed by the owner id, so until the id is known this gives a default profile.
        /// </summary>
        private IObservable<OwnerProfile> CreateOwnerDataObservable(string ownerId) => Load(() => _vehicleService.GetOwnerData(ownerId), ownerId);

        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
