/*
 * Loads a driver's trip page. It works out which trip and vehicle to show from the navigation
 * parameters, then starts reactive loads for the user's payment method, the trip, its vehicle, its
 * booking, the booking's invoices and the owner's profile. The trip load drives the rest, because
 * the vehicle, booking, invoice and owner requests take their codes or ids from each trip details
 * value it emits. Each result is assigned to a view-model property on the main thread scheduler,
 * where empty handlers drop errors. The method ends by awaiting each observable in turn.
 */
using Core.FE.XAM;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Validators.Constants;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Common.Models.Profile;
using EnumsNET;
using Humanizer;
using Dalberex.Common.Models;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            string detailsTripCode = null;
            string detailsVehicleCode = null;
            // A passed TripDetails object may be either model type, and whichever cast succeeds
            // supplies the codes; a missing VehicleSummary leaves the vehicle code null.
            if (parameters.TryGetValue("TripDetails", out object notNullTripDetails))
            {
                detailsTripCode = (notNullTripDetails as DriverTripDetails)?.TripCode ?? (notNullTripDetails as BaseTripsObservable)?.TripCode;
                detailsVehicleCode = (notNullTripDetails as DriverTripDetails)?.VehicleSummary?.Code ?? (notNullTripDetails as BaseTripsObservable)?.VehicleSummary?.Code;
            }
            parameters.TryGetValue("TripCode", out string tripCode);
            parameters.TryGetValue("VehicleCode", out string vehicleSummaryCode);

            // Codes from the TripDetails object win over the plain TripCode and VehicleCode
            // parameters unless they are blank. For example, a details trip code of " " with a
            // TripCode of "T1" yields "T1", and if both are blank the result is null.
            tripCode = new[] { detailsTripCode, tripCode }.FirstOrDefault(tripCode => !string.IsNullOrWhiteSpace(tripCode));
            vehicleSummaryCode = new[] { detailsVehicleCode, vehicleSummaryCode }.FirstOrDefault(vehicleCode => !string.IsNullOrWhiteSpace(vehicleCode));
            var userPaymentMethodObservables = CreateUserPaymentMethodObservables();

            userPaymentMethodObservables
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(userPaymentMethod => UserPaymentMethod = userPaymentMethod, _ => { });
            var tripDetailsObservables = CreateTripDetailsObservable(tripCode);

            tripDetailsObservables
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(tripDetails => TripDetails = tripDetails, _ => { });
            // The first non-blank vehicle code wins, whether it comes from the loaded trip or from
            // the navigation parameters, since Merge lets either arrive first. If none arrives,
            // FirstOrDefaultAsync passes null on to the vehicle request.
            var vehicleDetailsObservables = tripDetailsObservables.Select(tripDetails => tripDetails?.VehicleSummary?.Code).Merge(Observable.Return(vehicleSummaryCode)).Where(vehicleCode => !string.IsNullOrWhiteSpace(vehicleCode)).FirstOrDefaultAsync().SelectMany(vehicleCode => CreateVehicleDetailsObservable(vehicleCode));

            vehicleDetailsObservables
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(vehicleDetails => VehicleDetails = vehicleDetails, _ => { });
            // Booking results other than NormalBookingDriver become null, so BookingDetails is
            // cleared rather than left holding another kind of booking.
            var bookingDetailsObservables = from uncastedDriverBookingDetails in (from tripDetails in tripDetailsObservables select tripDetails?.BookingCode).SelectMany(bookingCode => CreateBookingDetailsObservable(bookingCode))
                                            select uncastedDriverBookingDetails is NormalBookingDriver ? uncastedDriverBookingDetails : null;
            bookingDetailsObservables.ObserveOn(RxApp.MainThreadScheduler).Subscribe(driverBookingDetails => BookingDetails = driverBookingDetails, _ => { });
            var bookingInvoicesObservables = tripDetailsObservables.Select(tripDetails => tripDetails?.BookingCode).SelectMany(bookingCode => CreateBookingInvoicesObservable(bookingCode));
            bookingInvoicesObservables.ObserveOn(RxApp.MainThreadScheduler).Subscribe(bookingInvoices => InvoiceDetails = bookingInvoices, _ => { });
            var ownerDataObservables = tripDetailsObservables.Select(tripDetails => tripDetails?.OwnerId).SelectMany(ownerId => CreateOwnerDataObservable(ownerId));
            ownerDataObservables.ObserveOn(RxApp.MainThreadScheduler).Subscribe(ownerProfile => OwnerData = ownerProfile, _ => { });

            // Awaiting an observable subscribes to it again and completes with its last value, so
            // an error that the handlers above swallowed surfaces here and stops the remaining
            // awaits.
            await userPaymentMethodObservables;
            await tripDetailsObservables;
            await vehicleDetailsObservables;
            await bookingDetailsObservables;
            await bookingInvoicesObservables;
            await ownerDataObservables;
        }
    }
}
