/*
 * Compile-time defaults for vehicle search: sort by nearest, the transmission choices, and
 * flexible search and delivery switched off.
 */
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;

namespace Dalberex.Modules.Vehicle.Constants
{
    public static class Defaults
    {
        public const VehicleSortBy VehicleSort = VehicleSortBy.Nearest;
        public const TransmissionType TransmissionType1 = TransmissionType.Default;
        public const TransmissionType TransmissionType2 = TransmissionType.Both;
        public const bool FlexibleSearch = false;
        /// <summary>
        /// FlexNone is 0, matching FlexibleSearch being false.
        /// </summary>
        public const FlexSearchOptions FlexibleFlags = FlexSearchOptions.FlexNone;
        public const bool DeliverToLocation = false;
    }    
}
