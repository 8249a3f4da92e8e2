/*
 * Asynchronous trip operations for drivers and owners: starting and ending trips, extended trips
 * included, rejecting or retrying inspections, cancelling, and listing or reading trips from each
 * side. Most members return a Task of BaseResponse; GetInvoicesAsync returns the invoice list
 * directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Models.Trips;

namespace Dalberex.Modules.Vehicle.Services.Trips
{
    public interface ITripService
    {
        Task<BaseResponse<bool>> DriverStartTrip(DriverStartTrip driverStartTrip);

        Task<BaseResponse<bool>> OwnerStartTrip(string tripCode);

        Task<BaseResponse<bool>> OwnerEndTrip(StartTrip startTrip);

        Task<BaseResponse<bool>> OwnerEndExtendedTrip(StartTrip startTrip);

        Task<BaseResponse<bool>> OwnerRejectInspection(string tripCode);

        Task<BaseResponse<bool>> OwnerRetryInspection(string tripCode);

        /// <summary>
        /// reason is optional and defaults to null.
        /// </summary>
        Task<BaseResponse<bool>> CancelTrip(string tripCode, string reason = null);

        Task<BaseResponse<List<TripsDriver>>> GetMyDriverTrips(TripsCriteria tripsCriteria);

        Task<BaseResponse<List<ExtendedTripsDriver>>> GetMyDriverExtendedTrips(ExtendedTripsCriteria tripsCriteria);

        Task<BaseResponse<List<TripOwner>>> GetMyOwnerTrips(TripsCriteria tripsCriteria);

        Task<BaseResponse<List<ExtendedTripOwner>>> GetMyOwnerExtendedTrips(ExtendedTripsCriteria tripsCriteria);

        Task<BaseResponse<DriverTripDetails>> DriverTripDetails(string tripCode);

        Task<BaseResponse<OwnerTripDetails>> OwnerTripDetails(string tripCode);

        /// <summary>
        /// Returns the list itself rather than a BaseResponse, so callers get no status flag, only
        /// the list.
        /// </summary>
        Task<List<TransactionInvoices>> GetInvoicesAsync();
    }
}
