/*
 * Builds cached loaders for the owner profile page. Each wraps one vehicle-service call in
 * ServiceObservables.Load with the user id as the key. A blank id yields a default value without a
 * request, and failures go to the page's Exceptions stream.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class OwnerProfilePageViewModel
    {
        private IObservable<OwnerProfile> CreateOwnerProfileObservable(string userId) => Load(() => _vehicleService.GetOwnerData(userId), userId);

        private IObservable<OwnerVehicle> CreateOwnerVehicleObservable(string userId) => Load(() => _vehicleService.GetOwnerVehicles(userId), userId);

        private IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key) => ServiceObservables.Load(request, key, Exceptions);
    }
}
