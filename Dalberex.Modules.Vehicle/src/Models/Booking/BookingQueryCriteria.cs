/*
 * Query criteria for listing bookings: paging, sorting, status and type filters, built through a
 * factory whose parameters are all optional.
 */
using System.Collections.Generic;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BookingCriteria
    {
        public Pagination Pagination { get; set; }

        public Sorting Sorting { get; set; }

        public List<int> BookingStatuses { get; set; }

        public List<int> BookingTypes { get; set; }

        public BookingType? BookingType { get; set; }

        /// <summary>
        /// Pagination is set only when a page number or size is given, and the missing half
        /// defaults to page 0 or size 10. So pageSize 20 alone gives page 0 of 20 items, while no
        /// paging arguments leave Pagination null. Every other argument passes through unchanged.
        /// </summary>
        public static BookingCriteria CreateBookingCriteria(int? pageNumber = null, int? pageSize = null, Sorting sorting = null,
            List<int> statuses = null, List<int> bookingTypes = null, BookingType? bookingType = null)
        {
            return new BookingCriteria
            {
                Pagination = pageNumber.HasValue || pageSize.HasValue ? new Pagination { PageNumber = pageNumber ?? 0, PageSize = pageSize ?? 10 } : null,
                Sorting = sorting,
                BookingStatuses = statuses,
                BookingTypes = bookingTypes,
                BookingType = bookingType
            };
        }
    }
}
