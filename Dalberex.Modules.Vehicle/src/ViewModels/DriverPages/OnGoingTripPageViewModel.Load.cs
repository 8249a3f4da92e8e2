/*
 * Loads everything the ongoing-trip page shows when it is initialized. The trip from the
 * navigation parameters keys the trip details, vehicle details and owner data requests. The trip
 * details result then supplies the booking codes for the booking details and the two invoice
 * lookups. All six loads run together and each sets its property on the main thread;
 * initialization finishes when all have completed.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Prism.Navigation;
using ReactiveUI;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public sealed partial class OnGoingTripPageViewModel
    {
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            parameters.TryGetValue(nameof(Trip), out TripsDriver trip);
            Trip = trip;
            // Kept in a variable because three of the later loads chain off its result through
            // SelectMany.
            var tripDetails = Load(() => _tripService.DriverTripDetails(GetTripCode(trip)), GetTripCode(trip));
            await Task.WhenAll(
                Show(tripDetails, details => TripDetails = details),
                Show(Load(() => _vehicleService.GetVehiclesDetails(GetVehicleCode(trip)), GetVehicleCode(trip)), details => VehicleDetails = details),
                Show(Load(() => _vehicleService.GetOwnerData(GetOwnerId(trip)), GetOwnerId(trip)), owner => OwnerData = owner),
                Show(tripDetails.SelectMany(details => Load(() => _bookingService.GetDriverBookingDetails(GetBookingCode(details)), GetBookingCode(details))), booking => BookingDetails = booking),
                Show(tripDetails.SelectMany(details => Load(() => _paymentService.GetBookingInvoices(GetBookingCode(details)), GetBookingCode(details))), invoices => InvoiceDetails = invoices),
                Show(tripDetails.SelectMany(details => Load(() => _paymentService.GetBookingInvoices(GetExtendedBookingCode(details)), GetExtendedBookingCode(details))), invoices => ExtendedInvoiceDetails = invoices));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // An absent key keeps any accident code captured earlier.
            if (parameters.TryGetValue("AccidentCode", out string accidentCode))
            {
                _accidentCode = accidentCode;
            }
        }

        /// <summary>
        /// ObserveOn moves each value to the UI thread before the property is set, and ToTask lets
        /// Task.WhenAll wait for the sequence to finish.
        /// </summary>
        private static Task Show<T>(IObservable<T> source, Action<T> set) => source.ObserveOn(RxApp.MainThreadScheduler).Do(set).ToTask();

        /// <summary>
        /// Every request goes through ServiceObservables.Load with its key and this page's
        /// Exceptions passed along.
        /// </summary>
        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
