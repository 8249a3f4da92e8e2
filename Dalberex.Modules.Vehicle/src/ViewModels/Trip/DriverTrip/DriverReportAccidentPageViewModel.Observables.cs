/*
 * Gives the accident report page cached loaders for trip and vehicle details through
 * ServiceObservables.Load, with failures sent to Exceptions.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class DriverReportAccidentPageViewModel
    {
        /// <summary>
        /// Each key is the code being requested, so a blank trip or vehicle code produces a default
        /// result and no service call.
        /// </summary>
        private IObservable<DriverTripDetails> CreateTripDetailsObservable(string tripCode) => Load(() => _tripService.DriverTripDetails(tripCode), tripCode);

        private IObservable<BrowseVehicleDetails> CreateVehicleDetailsObservable(string vehicleCode) => Load(() => _vehicleService.GetVehiclesDetails(vehicleCode), vehicleCode);

        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
