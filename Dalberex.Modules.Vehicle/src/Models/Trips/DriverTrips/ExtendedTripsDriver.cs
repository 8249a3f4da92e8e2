/*
 * Adds an integer extension status, bound to JSON by its property name, to BaseDriverTrip.
 */
namespace Dalberex.Modules.Vehicle.Models.Trips.DriverTrips
{
	public class ExtendedTripsDriver : BaseDriverTrip
	{
		public int TripExtensionStatus { get; set; }
	}
}
