/*
 * Finds the owner's current and next tier for a number of completed trips. The tier list is stored
 * in StateManager under "OwnerTier" and sorted by RequiredTrips.
 */
using System.Collections.Generic;
using System.Linq;
using Core.FE.XAM.Managers;
using Dalberex.Common.Models;

namespace Dalberex.Common.Helpers
{
    public static class TierSpotter
    {
        public static (OwnerTier Current, OwnerTier Next) FromCompletedTripsToTier(int completedTrips)
        {
            var tiers = (StateManager.Instance.GetItem(nameof(OwnerTier)) as List<OwnerTier>)?
                .OrderBy(tier => tier.RequiredTrips)
                .ToList() ?? new List<OwnerTier>();

            // Example: with tiers requiring 0, 10 and 25 trips, 12 trips give current 10 and next
            // 25. At 30 trips, next is Empty. A missing list gives Empty for both.
            var current = tiers.LastOrDefault(tier => tier.RequiredTrips <= completedTrips) ?? OwnerTier.Empty;
            var next = tiers.FirstOrDefault(tier => tier.RequiredTrips > completedTrips) ?? OwnerTier.Empty;

            return (current, next);
        }
    }
}
