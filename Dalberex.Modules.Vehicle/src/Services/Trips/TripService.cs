/*
 * Wraps the vehicle/trip endpoints for both sides of a trip. The driver and the owner start trips,
 * the owner completes them and rejects or retries an inspection, trips can be cancelled, and each
 * side lists and opens its own trips. State-changing actions are posts that return a bool, and
 * trip lists are also fetched by posting a criteria object. Only the two detail lookups use Get,
 * passing true and DataSource.Remote.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.Services.Trips
{
    public partial class TripService : BaseService, ITripService
    {
        /// <summary>
        /// Sets BaseServiceName to vehicle/trip for every call in this class.
        /// </summary>
        public TripService(IDataService dataService) : base(dataService, "vehicle/trip")
        {
        }
        
        /// <summary>
        /// The driver start sends a full DriverStartTrip model, while the owner start below sends
        /// only the trip code.
        /// </summary>
        public Task<BaseResponse<bool>> DriverStartTrip(Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.DriverStartTrip driverStartTrip)
           => DataService.Post<bool>(BaseServiceName, "driver_start_trip", driverStartTrip);
        
        public Task<BaseResponse<bool>> OwnerStartTrip(string tripCode)
           => DataService.Post<bool>(BaseServiceName, "owner_start_trip", new { tripCode });

        /// <summary>
        /// Both owner completion calls take a StartTrip model; the extended variant posts to
        /// owner_complete_extended_trip instead.
        /// </summary>
        public Task<BaseResponse<bool>> OwnerEndTrip(Dalberex.Modules.Vehicle.Models.Trips.StartTrip startTrip)
         => DataService.Post<bool>(BaseServiceName, "owner_complete_trip", startTrip);

        public Task<BaseResponse<bool>> OwnerEndExtendedTrip(Dalberex.Modules.Vehicle.Models.Trips.StartTrip startTrip)
         => DataService.Post<bool>(BaseServiceName, "owner_complete_extended_trip", startTrip);

        /// <summary>
        /// Rejecting and retrying an inspection both send only the trip code.
        /// </summary>
        public Task<BaseResponse<bool>> OwnerRejectInspection(string tripCode)
            => DataService.Post<bool>(BaseServiceName, "owner_reject_inspection", new { tripCode });

        public Task<BaseResponse<bool>> OwnerRetryInspection(string tripCode)
            => DataService.Post<bool>(BaseServiceName, "owner_retry_inspection", new { tripCode });

        /// <summary>
        /// reason is optional and is sent as null when it is left out.
        /// </summary>
        public Task<BaseResponse<bool>> CancelTrip(string tripCode, string reason = null)
            => DataService.Post<bool>(BaseServiceName, "cancel_trip", new { tripCode, reason });

        /// <summary>
        /// Trip lists use Post so the criteria object travels as the body; the plain and extended
        /// lists take different criteria types.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.TripsDriver>>> GetMyDriverTrips(Dalberex.Modules.Vehicle.Models.Trips.TripsCriteria tripsCriteria)        
            => DataService.Post<List<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.TripsDriver>>(BaseServiceName, "driver_trips", tripsCriteria);
            
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.ExtendedTripsDriver>>> GetMyDriverExtendedTrips(Dalberex.Modules.Vehicle.Models.Trips.ExtendedTripsCriteria tripsCriteria)        
            => DataService.Post<List<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.ExtendedTripsDriver>>(BaseServiceName, "driver_extended_trips", tripsCriteria);

        /// <summary>
        /// The owner lists use the same criteria types as the driver lists but read owner result
        /// types.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.TripOwner>>> GetMyOwnerTrips(Dalberex.Modules.Vehicle.Models.Trips.TripsCriteria tripsCriteria)        
            => DataService.Post<List<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.TripOwner>>(BaseServiceName, "owner_trips", tripsCriteria);

        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.ExtendedTripOwner>>> GetMyOwnerExtendedTrips(Dalberex.Modules.Vehicle.Models.Trips.ExtendedTripsCriteria tripsCriteria)        
            => DataService.Post<List<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.ExtendedTripOwner>>(BaseServiceName, "owner_extended_trips", tripsCriteria);

        /// <summary>
        /// The driver and owner views of a trip use separate endpoints and models, and both send
        /// only the trip code.
        /// </summary>
        public Task<BaseResponse<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.DriverTripDetails>> DriverTripDetails(string tripCode)
            => DataService.Get<Dalberex.Modules.Vehicle.Models.Trips.DriverTrips.DriverTripDetails>(BaseServiceName, "driver_trip_details", new { tripCode }, null, true, DataSource.Remote);
            
        public Task<BaseResponse<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.OwnerTripDetails>> OwnerTripDetails(string tripCode)
            => DataService.Get<Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips.OwnerTripDetails>(BaseServiceName, "owner_trip_details", new { tripCode }, null, true, DataSource.Remote);
    }
}
