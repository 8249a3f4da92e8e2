/*
 * Current sort and pricing display choices of a vehicle filter, which default to Nearest and
 * PerDay.
 */
using Dalberex.Modules.Vehicle.Enums.Filters;

namespace Dalberex.Modules.Vehicle.Models.Filters
{
    public sealed class SortAndDisplayModel
    {
        public VehicleSortBy SelectedSortBy { get; set; } = VehicleSortBy.Nearest;

        public PricingPer SelectedPricingPer { get; set; } = PricingPer.PerDay;

        /// <summary>
        /// Counts how many choices differ from their defaults, giving 0 to 2. For example, any sort
        /// other than Nearest with PerDay pricing gives 1.
        /// </summary>
        public int GetNumOfUsedSortAndDisplay() =>
            (SelectedSortBy != VehicleSortBy.Nearest ? 1 : 0) + (SelectedPricingPer != PricingPer.PerDay ? 1 : 0);
    }
}
