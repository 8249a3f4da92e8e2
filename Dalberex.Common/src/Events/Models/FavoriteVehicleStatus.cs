/*
 * Immutable pair of a vehicle code and its favorite flag, both fixed by the constructor without
 * validation.
 */
using Dalberex.Common.Models;

namespace Dalberex.Common.Events.Models
{
    public sealed class FavoriteVehicleStatus
    {
        public string VehicleCode { get; }

        public bool IsFavorite { get; }

        public FavoriteVehicleStatus(string vehicleCode, bool isFavorite)
        {
            VehicleCode = vehicleCode;
            IsFavorite = isFavorite;
        }
    }
}
