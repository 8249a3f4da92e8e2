/*
 * Reloads a driver's trip details page when the user navigates back to it with a true "Refresh"
 * parameter. The trip details fetch is the central step: vehicle, booking, invoice and owner
 * lookups are all derived from the trip it returns. Each result is assigned to its bound property
 * on the main thread scheduler. Initialize then awaits every stream in turn.
 */
using Core.FE.XAM.ViewModels.Reactive;
using DryIoc;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        #region Public Methods
        /// <summary>
        /// Refreshes only on back navigation with a true "Refresh" value; any other navigation
        /// leaves the loaded data as it is.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.TryGetValue("Refresh", out bool shouldRefresh) && shouldRefresh)
            {
                var paymentMethodObservables = CreateUserPaymentMethodObservables();
                paymentMethodObservables
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(userPaymentMethod =>
                {
                    this.UserPaymentMethod = userPaymentMethod;
                });

                // Uses the trip code already held, so a refresh needs an earlier load to have set
                // TripDetails.
                var tripDetailsObservable = CreateTripDetailsObservable(TripDetails?.TripCode);

                tripDetailsObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(tripDetails =>
                    {
                        this.TripDetails = tripDetails;
                    });

                // Emits the fetched trip's vehicle code and also the code already held, so vehicle
                // loading can use either one.
                var vehicleCodeObservable = tripDetailsObservable
                .Select(tripDetails => tripDetails?.VehicleSummary?.Code)
                .Merge(Observable.Return(TripDetails?.VehicleSummary?.Code));

                // Uses the first non-blank code from either source and fetches details once. If
                // neither source yields a code, FirstOrDefaultAsync emits null, which is then
                // passed to CreateVehicleDetailsObservable.
                var vehicleDetailsObservable = vehicleCodeObservable
                .Where(vehicleCode => !string.IsNullOrWhiteSpace(vehicleCode))
                .FirstOrDefaultAsync()
                .SelectMany(vehicleCode => CreateVehicleDetailsObservable(vehicleCode));

                vehicleDetailsObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(vehicleDetails =>
                    {
                        this.VehicleDetails = vehicleDetails;
                    });

                // The booking code goes through without a blank check, unlike the vehicle code.
                var bookingDetailsObservable = tripDetailsObservable
                .Select(tripDetails => tripDetails?.BookingCode)
                .SelectMany(bookingCode => CreateBookingDetailsObservable(bookingCode));

                bookingDetailsObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(driverBookingDetails =>
                    {
                        this.BookingDetails = driverBookingDetails;
                    });

                var bookingInvoiceObservable = tripDetailsObservable
                .Select(tripDetails => tripDetails?.BookingCode)
                .SelectMany(bookingCode => CreateBookingInvoicesObservable(bookingCode));

                bookingInvoiceObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(bookingInvoices =>
                    {
                        this.InvoiceDetails = bookingInvoices;
                    });

                // The owner id also goes through unfiltered, even when the trip has none.
                var ownerDataObservable = tripDetailsObservable
                .Select(tripDetails => tripDetails?.OwnerId)
                .SelectMany(ownerId => CreateOwnerDataObservable(ownerId));

                ownerDataObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(ownerProfile =>
                    {
                        this.OwnerData = ownerProfile;
                    });

                // Awaiting an observable waits for it to complete and takes its last value. These
                // awaits run one after another, in this order.
                await paymentMethodObservables;
                await tripDetailsObservable;
                await vehicleDetailsObservable;
                await bookingDetailsObservable;
                await bookingInvoiceObservable;
                await ownerDataObservable;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Passes the tapped image to ViewItemsDetailsCommand and awaits that command's execution.
        /// </summary>
        private async void ViewVehicleSpecs(ImageSource image) =>
          await ViewItemsDetailsCommand.Execute(image);

        #endregion
    }
}
