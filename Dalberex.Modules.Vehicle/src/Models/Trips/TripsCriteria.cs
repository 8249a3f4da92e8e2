/*
 * Query shapes for listing trips with paging, sorting and filters by status, vehicle, dates, user
 * and trip type; a factory builds them from optional arguments.
 */
using System.Collections.Generic;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Enums;

namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public class TripsCriteria
    {
        public Pagination Pagination { get; set; }

        public TripsSorting Sorting { get; set; }

        public List<int> TripStatuses { get; set; }

        public string VehicleCode { get; set; }

        public string FromDate { get; set; }

        public string ToDate { get; set; }

        public string UserId { get; set; }

        public TripType? TripType { get; set; }

        /// <summary>
        /// Creates Pagination only when a page number or size is given, filling the missing one
        /// with 0 or 10. A page size of 20 alone gives page 0 and size 20, and neither value gives
        /// null. All other arguments pass through unchanged, with null staying null.
        /// </summary>
        public static TripsCriteria CreateTripCriteria(int? pageNumber = null, int? pageSize = null, TripsSorting sorting = null,
            List<int> statusCodes = null, string vehicleCode = null, string fromDate = null, string toDate = null,
            string userId = null, TripType? tripType = null)
        {
            return new TripsCriteria
            {
                Pagination = pageNumber.HasValue || pageSize.HasValue ? new Pagination { PageNumber = pageNumber ?? 0, PageSize = pageSize ?? 10 } : null,
                Sorting = sorting,
                TripStatuses = statusCodes,
                VehicleCode = vehicleCode,
                FromDate = fromDate,
                ToDate = toDate,
                UserId = userId,
                TripType = tripType
            };
        }
    }

    /// <summary>
    /// Adds a trip code to the trip query.
    /// </summary>
    public sealed class ExtendedTripsCriteria : TripsCriteria
    {
        public string TripCode { get; set; }
    }

    public sealed class TripsSorting
    {
        public TripSortBy SortBy { get; set; }

        public Direction Direction { get; set; }

        /// <summary>
        /// Leaves SortBy and Direction at their enum defaults.
        /// </summary>
        public TripsSorting()
        {
        }

        public TripsSorting(TripSortBy sortBy, Direction direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }
    }
}
