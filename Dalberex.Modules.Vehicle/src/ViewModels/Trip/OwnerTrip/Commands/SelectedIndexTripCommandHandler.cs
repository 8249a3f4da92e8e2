/*
 * Loads the owner's list for the tab chosen by Context.AllSelectedIndex: tabs 0 and 1 load
 * bookings filtered by one status each, tab 2 loads upcoming trips, and tab 3 loads ongoing trips
 * whose end dates are stretched by confirmed extension bookings. Each branch either fetches a
 * first page of 10 into an empty or force-refreshed list, or appends the next page on load-more,
 * merging by booking or trip code. The result is then filtered, sorted and wrapped in a new
 * collection on the view model. HideLoadMore is set from whether the page came back full. After
 * handling, overlays and then indicators are refreshed, and any error goes to the exceptions
 * handler.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    /// <summary>
    /// Works only through the TripsPageViewModel passed as context, reading its services and
    /// writing its lists and visibility flags.
    /// </summary>
    internal sealed class SelectedIndexTripCommandHandler : BaseCommandHandler<TripsPageViewModel>
    {
        /// <summary>
        /// When true and the list already has items, the next page is fetched using the current
        /// item count as the offset.
        /// </summary>
        private readonly bool _loadMore;
        /// <summary>
        /// Takes precedence over _loadMore: a forced refresh always restarts from offset 0 and
        /// replaces the list, except where the upcoming-trips update flag blocks fetching.
        /// </summary>
        private readonly bool _forceRefresh;

        public SelectedIndexTripCommandHandler(TripsPageViewModel context, bool loadMore, bool forceRefresh = false) : base("Vehicle", nameof(SelectedIndexTripCommandHandler), context)
        {
            _loadMore = loadMore;
            _forceRefresh = forceRefresh;
        }

        /// <summary>
        /// To not copy all the list of data of mixed bookings list we just update it with the new list.
        /// </summary>
        private static List<BookingOwner> UpdateMergedList(IList<BookingOwner> oldList, IEnumerable<BookingOwner> newList) =>
            CollectionHandler.UpdateMergedList(oldList, newList, (oldBooking, newBooking) => oldBooking.BookingCode == newBooking.BookingCode);

        /// <summary>
        /// To not copy all the list of data of upcoming trips list we just update it with the new list.
        /// </summary>
        private static List<OwnerTripsObservable> UpdateMergedList(IList<OwnerTripsObservable> oldList, IEnumerable<OwnerTripsObservable> newList) =>
            CollectionHandler.UpdateMergedList(oldList, newList, (oldTrip, newTrip) => oldTrip.TripCode == newTrip.TripCode);

        /// <summary>
        /// Extends each ongoing trip whose end matches the start of a confirmed extension. For
        /// example, a trip ending 10:00 with an extension booked 10:00 to 18:00 ends at 18:00
        /// afterwards. The trip list is changed in place, and each trip is checked once, so only
        /// one extension is applied per trip per call.
        /// </summary>
        private static void AdjustTripDatesIfNeeded(List<TripOwner> ongoingTrips, IReadOnlyCollection<NormalBookingOwner> confirmedExtensionBookings)
        {
            foreach (TripOwner ongoingTrip in ongoingTrips)
            {
                // Dates match only when the parsed BookFrom equals TripTo exactly; the first
                // matching extension wins.
                NormalBookingOwner matchingConfirmedExtension = confirmedExtensionBookings.FirstOrDefault(ext => new DateTimeHandler(ext.BookFrom).Value == ongoingTrip.TripTo);

                if (matchingConfirmedExtension != null)
                {
                    ongoingTrip.TripTo = new DateTimeHandler(matchingConfirmedExtension.BookTo).Value;
                }
            }
        }

        private async Task<bool> ExpireRequest(string bookingCode)
        {
            BaseResponse<string> response = await Context.BookingService.ExpireBooking(bookingCode);
            return response.SuccessCode == 0;
        }

        /// <summary>
        /// Loading is shown first and hidden after the switch. An index outside 0 to 3 only toggles
        /// the loader.
        /// </summary>
        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            switch (Context.AllSelectedIndex)
            {
                // Booking
                case 0:
                case 1:

                    static BookingOwner NormalBookingConverter(NormalBookingOwner booking) => new(booking);

                    // An empty list is filled from offset 0 even without a forced refresh. If the
                    // list is neither empty nor forced and load-more is off, nothing is fetched,
                    // and the current list is only re-sorted and republished below.
                    if (Context.MixedBookings.Count == 0 || _forceRefresh)
                    {
                        BaseResponse<List<NormalBookingOwner>> orderList = await Context.BookingService.GetOwnerBookings(BookingCriteria.CreateBookingCriteria(0, 10
                            , new Sorting(2, 0), new List<int> { Context.AllSelectedIndex == 0 ? 0 : 1 }));

                        // A full page of 10 means more may exist. For example, 7 returned hides
                        // load-more, and 10 keeps it visible.
                        Context.HideLoadMore = orderList.Data.Count < 10;

                        Context.MixedBookings.Clear();

                        Context.MixedBookings = orderList.Data.ConvertAll(NormalBookingConverter);
                    }
                    else if (_loadMore)
                    {
                        // The skip equals the loaded count. With 10 bookings shown, this requests
                        // items 10 to 19.
                        BaseResponse<List<NormalBookingOwner>> bookings = await Context.BookingService.GetOwnerBookings(BookingCriteria.CreateBookingCriteria(Context.MixedBookings.Count, 10,
                            new Sorting(2, 0), new List<int> { Context.AllSelectedIndex == 0 ? 0 : 1 }));

                        Context.HideLoadMore = bookings.Data.Count < 10;

                        // The new page is merged into the existing list with BookingCode as the
                        // match key, rather than replacing it.
                        Context.MixedBookings = UpdateMergedList(Context.MixedBookings, bookings.Data.ConvertAll(NormalBookingConverter));
                    }

                    Context.MixedBookings.Sort((firstBooking, secondBooking) => DateTime.Compare(firstBooking.BookingDate, secondBooking.BookingDate));

                    // Sorting ascending by BookingDate and then reversing leaves the newest
                    // bookings first.
                    Context.MixedBookings.Reverse();

                    // A new collection is built so the page gets a fresh instance rather than the
                    // mutated list.
                    Context.OwnerRequests = new(Context.MixedBookings);

                    break;

                // Upcoming trips
                case 2:

                    static OwnerTripsObservable TripsConverter(TripOwner b) => new OwnerTripsObservable(b);

                    if (Context.UpComingTrips.Count == 0 || _forceRefresh)
                    {
                        // This flag limits refetching to once per 10 seconds. While it is false,
                        // even a forced refresh reuses the current upcoming list.
                        if (Context.IsUpComingTripsNeedUpdating)
                        {
                            BaseResponse<List<TripOwner>> upcomingTrips = await Context.TripService.GetMyOwnerTrips(TripsCriteria.CreateTripCriteria(0, 10, new TripsSorting(TripSortBy.TripStartDate, Direction.Desc),
                                new List<int>() { 0, 1, 7 },
                                tripType: TripType.Normal));

                            Context.IsUpComingTripsLoadMoreVisible = upcomingTrips.Data.Count >= 10 ? true : false;
                            // The first flag is kept so that the cached path below can restore
                            // HideLoadMore without a fetch.
                            Context.HideLoadMore = upcomingTrips.Data.Count < 10;

                            Context.UpComingTrips.Clear();
                            Context.UpComingTrips = upcomingTrips.Data.ConvertAll(TripsConverter);
                            Context.IsUpComingTripsNeedUpdating = false;
                            // The continuation is not awaited. It sets the flag back to true about
                            // 10 seconds later, whatever happens to the handler.
                            _ = Task.Delay(10000).ContinueWith(t => Context.IsUpComingTripsNeedUpdating = true);
                        }
                        else
                        {
                            // On the cached path, load-more visibility comes from the result of
                            // the last real fetch.
                            Context.HideLoadMore = Context.IsUpComingTripsLoadMoreVisible == false;
                        }
                    }
                    else if (_loadMore)
                    {
                        BaseResponse<List<TripOwner>> UpComingTrips = await Context.TripService.GetMyOwnerTrips(TripsCriteria.CreateTripCriteria(Context.UpComingTrips.Count, 10,
                            new TripsSorting(TripSortBy.TripStartDate, Direction.Desc), new List<int>() { 0, 1, 7 },
                            tripType: TripType.Normal));

                        Context.IsUpComingTripsLoadMoreVisible = UpComingTrips.Data.Count >= 10 ? true : false;
                        Context.HideLoadMore = UpComingTrips.Data.Count < 10;

                        // Merged by TripCode, so a trip already shown is matched rather than keyed
                        // twice.
                        Context.UpComingTrips = UpdateMergedList(Context.UpComingTrips, UpComingTrips.Data.ConvertAll(TripsConverter));
                    }

                    // Trips that already appear in CompletedTrips are dropped from the upcoming
                    // list.
                    Context.UpComingTrips.RemoveAll(upcomingTrip => Context.CompletedTrips.Any(completedTrip => upcomingTrip.TripCode == completedTrip.TripCode));
                    // The comparer puts trips with a blank TripFrom last and orders the rest by
                    // ascending start date.
                    Context.UpComingTrips.Sort(delegate (OwnerTripsObservable firstTrip, OwnerTripsObservable secondTrip)
                    {
                        // Two blank start dates compare as equal, so their relative order is left
                        // to the sort.
                        if (string.IsNullOrWhiteSpace(firstTrip.TripFrom) && string.IsNullOrWhiteSpace(secondTrip.TripFrom))
                        {
                            return 0;
                        }

                        if (string.IsNullOrWhiteSpace(firstTrip.TripFrom))
                        {
                            return 1;
                        }

                        if (string.IsNullOrWhiteSpace(secondTrip.TripFrom))
                        {
                            return -1;
                        }

                        // TripFrom is parsed with the full date-time format so that it can be
                        // compared as a date and not as text.
                        DateTime firstTripDate = new DateTimeHandler(firstTrip.TripFrom, DateFormat.DateTimeFull).Date;
                        DateTime secondTripDate = new DateTimeHandler(secondTrip.TripFrom, DateFormat.DateTimeFull).Date;

                        // For example, a trip starting 1 March sorts before one starting 5 March,
                        // and equal dates return 0.
                        return firstTripDate > secondTripDate ? 1 : firstTripDate < secondTripDate ? -1 : 0;
                    });

                    Context.OwnerTrips = new(Context.UpComingTrips);

                    break;

                // Ongoing trips
                case 3:

                    static OwnerTripsObservable TripsOngoingConverter(TripOwner b) => new OwnerTripsObservable(b);

                    if (Context.OngoingTrips.Count == 0 || _forceRefresh)
                    {
                        // Both requests are started before either is awaited, so the trip and
                        // extension calls run at the same time.
                        Task<BaseResponse<List<TripOwner>>> ongoingTripsTask = Context.TripService.GetMyOwnerTrips(TripsCriteria.CreateTripCriteria(0, 10, new TripsSorting(TripSortBy.TripStartDate, Direction.Desc),
                                new List<int>() { 3 }, tripType: TripType.Normal));

                        // Extension bookings with status 3 are requested without paging arguments.
                        // They are used only to adjust trip end dates.
                        Task<BaseResponse<List<NormalBookingOwner>>> extensionTask = Context.BookingService.GetOwnerBookings(BookingCriteria.CreateBookingCriteria(
                            statuses: new List<int> { 3 },
                            bookingType: BookingType.Extension));

                        BaseResponse<List<TripOwner>> ongoingTrips = await ongoingTripsTask;
                        BaseResponse<List<NormalBookingOwner>> confirmedExtensionBookings = await extensionTask;

                        // End dates must be adjusted before the trips are wrapped in observables,
                        // because the converter copies from the adjusted TripOwner objects.
                        AdjustTripDatesIfNeeded(ongoingTrips.Data, confirmedExtensionBookings.Data);

                        Context.IsOngoingTripsLoadMoreVisible = ongoingTrips.Data.Count >= 10 ? true : false;
                        Context.HideLoadMore = ongoingTrips.Data.Count < 10;

                        Context.OngoingTrips.Clear();
                        Context.OngoingTrips = ongoingTrips.Data.ConvertAll(TripsOngoingConverter);
                    }
                    else if (_loadMore)
                    {
                        // The load-more path repeats the parallel fetch from offset
                        // OngoingTrips.Count and refetches the extensions for the new page.
                        Task<BaseResponse<List<TripOwner>>> ongoingTripsTask = Context.TripService.GetMyOwnerTrips(TripsCriteria.CreateTripCriteria(Context.OngoingTrips.Count, 10,
                            new TripsSorting(TripSortBy.TripStartDate, Direction.Desc), new List<int>() { 3 }, tripType: TripType.Normal));

                        Task<BaseResponse<List<NormalBookingOwner>>> extensionTask = Context.BookingService.GetOwnerBookings(BookingCriteria.CreateBookingCriteria(
                           statuses: new List<int> { 3 },
                           bookingType: BookingType.Extension));

                        BaseResponse<List<TripOwner>> ongoingTrips = await ongoingTripsTask;
                        BaseResponse<List<NormalBookingOwner>> confirmedExtensionBookings = await extensionTask;

                        AdjustTripDatesIfNeeded(ongoingTrips.Data, confirmedExtensionBookings.Data);

                        Context.IsOngoingTripsLoadMoreVisible = ongoingTrips.Data.Count >= 10 ? true : false;
                        Context.HideLoadMore = ongoingTrips.Data.Count < 10;

                        // The adjusted next page is merged into the existing ongoing list by
                        // TripCode.
                        Context.OngoingTrips = UpdateMergedList(Context.OngoingTrips, ongoingTrips.Data.ConvertAll(TripsOngoingConverter));
                    }

                    // A trip is removed here if it also appears in the upcoming or completed
                    // lists, so it shows under only one tab.
                    Context.OngoingTrips.RemoveAll(ongoingTrip => Context.UpComingTrips.Any(upcomingTrip => ongoingTrip.TripCode == upcomingTrip.TripCode));
                    Context.OngoingTrips.RemoveAll(ongoingTrip => Context.CompletedTrips.Any(completedTrip => ongoingTrip.TripCode == completedTrip.TripCode));
                    // TripFrom is compared as ordinal text, not as a parsed date, and the list is
                    // then reversed to give descending text order.
                    Context.OngoingTrips.Sort((firstTrip, secondTrip) => string.Compare(firstTrip.TripFrom, secondTrip.TripFrom, StringComparison.Ordinal));
                    Context.OngoingTrips.Reverse();

                    // The ongoing list is published through the same OwnerTrips collection that
                    // the upcoming tab uses.
                    Context.OwnerTrips = new(Context.OngoingTrips);

                    break;

                default:
                    break;
            }

            Context.HideLoading();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The try/catch is the only place its
        /// failures are handled.
        /// </summary>
        protected override async void AfterHandle()
        {
            base.AfterHandle();

            try
            {
                // Overlays are awaited before indicators, so the two refreshes run one after the
                // other.
                await Context.HandleOverlays();
                await Context.HandleIndicators();
            }
            catch (Exception exception)
            {
                ExceptionsHandler.Handle(exception, NavigationService, PageDialogService);
            }
        }
    }
}
