/*
 * Builds observables that load a driver trip's details by trip code. Each service request goes
 * through one shared loader together with a key and the view model's Exceptions stream.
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
    public sealed partial class TripPickUpCarSuccessfulPageViewModel
    {
        private IObservable<DriverTripDetails> CreateTripDetailsObservable(string tripCode) => Load(() => _tripService.DriverTripDetails(tripCode), tripCode);

        /// <summary>
        /// The request is passed as a factory rather than a started task, so the service call is
        /// not made when this method runs.
        /// </summary>
        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
