/*
 * Adds a list of trip inspections to start-trip data; unlike its sibling models, this list is
 * serialized under its own name and raises no change notification.
 */
using System.Collections.Generic;

namespace Dalberex.Modules.Vehicle.Models.Trips.DriverTrips
{
    public sealed class DriverStartTrip : StartTrip
    {
        #region Property

        public List<TripInspections> TripInspections { get; set; }
        #endregion
    }
}
