/*
 * Owner trip with an integer status for its extension added.
 */
namespace Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips
{
    public class ExtendedTripOwner : BaseOwnerTrip
    {
        public int TripExtensionStatus { get; set; }
    }
}
