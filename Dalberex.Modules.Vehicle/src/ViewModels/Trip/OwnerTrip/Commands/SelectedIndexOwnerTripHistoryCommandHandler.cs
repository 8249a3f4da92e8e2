/*
 * Loads the owner's history page for the tab the view model has selected: past trips on index 0,
 * past booking requests on index 1. DoHandle shows a loading state, reads the user's role, and for
 * guest roles only flags the context as guest without fetching anything. For other roles it either
 * fetches the first page of ten when the cached list is empty or a refresh is forced, or appends
 * the next page when load-more is set, using the current count as the start index. Fetched items
 * are wrapped in observable models, merged by code, ordered newest first and published to the
 * bound collections. The request tab hides bookings whose trip is already among CompletedTrips, so
 * what it shows depends on whatever the trip tab has loaded before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Comparers;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.ViewModels.Observables;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    public sealed class SelectedIndexOwnerTripHistoryCommandHandler : BaseCommandHandler<OwnerTripHistoryPageViewModel>
    {
        /// <summary>
        /// When true, the selected tab's first page is fetched again even though its list already
        /// holds items, and the result replaces that list.
        /// </summary>
        private readonly bool _forceRefresh;
        /// <summary>
        /// Only used when the list is non-empty and no refresh is forced, because the first-page
        /// branch is checked before it; it requests the page after the items already held.
        /// </summary>
        private readonly bool _loadMore;

        /// <summary>
        /// Both flags are fixed for the life of the handler, so a refresh and a load-more each need
        /// their own instance.
        /// </summary>
        public SelectedIndexOwnerTripHistoryCommandHandler(OwnerTripHistoryPageViewModel context,
            bool forceRefresh, bool loadMore) : base("Vehicle",
            "SelectedIndexOwnerTripHistoryCommandHandler", context)
        {
            _forceRefresh = forceRefresh;
            _loadMore = loadMore;
        }

        /// <summary>
        /// Updates merged list and preserves uniqueness within the list and range of the following list, used for loadmore.
        /// </summary>
        private static List<BookingOwner> UpdateMergedList(IList<BookingOwner> oldList,
            IEnumerable<BookingOwner> newList) =>
            CollectionHandler.UpdateMergedList(oldList, newList,
                (oldBooking, newBooking) => oldBooking.BookingCode == newBooking.BookingCode);

        /// <summary>
        /// Updates merged list of OwnerTripsObservables and preserves uniqueness within the list and range of the 
        /// following list, used for loadmore.
        /// </summary>
        private static List<OwnerTripsObservable> UpdateMergedList(IList<OwnerTripsObservable> oldList,
            IEnumerable<OwnerTripsObservable> newList) =>
            CollectionHandler.UpdateMergedList(oldList, newList,
                (oldTrip, newTrip) => oldTrip.TripCode == newTrip.TripCode);

        /// <summary>
        /// <para>If ManuallyExtendTripbooking is confirmed, trip <c>TripTo</c> will extend to
        /// booking <c>BookTo</c>.</para>
        /// <para>Used on getting ongoing trips.</para></summary>
        private static void AdjustTripDatesIfNeeded(List<TripOwner> ongoingTrips,
            IReadOnlyCollection<NormalBookingOwner> confirmedExtensionBookings)
        {
            // Each ongoing trip takes the first confirmed extension whose start date equals the
            // trip's end date, so an extension beginning on the day a trip ends moves that trip's
            // end to the extension's end.
            foreach (var ongoingTrip in ongoingTrips)
            {
                // Both sides go through DateTimeHandler with LocalDate, so the booking's start is
                // compared in the same form that TripTo is written back in below.
                var extenstionBooking = confirmedExtensionBookings.FirstOrDefault(ext =>
                    new DateTimeHandler(ext.BookFrom, DateFormat.LocalDate).Value == ongoingTrip.TripTo);

                // Trips with no matching extension keep their TripTo unchanged.
                if (extenstionBooking != null)
                    ongoingTrip.TripTo =
                        new DateTimeHandler(extenstionBooking.BookTo, DateFormat.LocalDate).Value;
            }
        }

        private async Task<bool> ExpireRequest(string bookingCode)
        {
            // Exceptions from the booking service are not caught here and pass to the caller.
            var response = await Context.BookingService.ExpireBooking(bookingCode);
            // Success means a SuccessCode of zero; any other code gives false.
            return response.SuccessCode == 0;
        }


        protected override async Task DoHandle()
        {
            // HideLoading at the end is only reached if every awaited call before it completes
            // without throwing.
            Context.ShowLoading();

            var userSettings = await Context.UserSettingsManager.GetSettings();

            switch (userSettings.UserRole)
            {
                // Guest roles only set the flag; the trip and request collections keep whatever
                // they held before.
                case UserRole.Guest:
                case UserRole.GuestMode:
                    Context.IsGuest = true;

                    break;

                default:
                    Context.IsGuest = false;

                    // Any index other than 0 or 1 loads nothing, but the loading state is still
                    // hidden afterwards.
                    switch (Context.AllSelectedIndex)
                    {
                        case 0:
                            Converter<TripOwner, OwnerTripsObservable> tripToObservableTripConverter =
                                trip => new OwnerTripsObservable(trip);

                            // An empty list counts as never loaded, so the first visit to the tab
                            // fetches from index zero even without a forced refresh.
                            if (Context.CompletedTrips.Count == 0 || _forceRefresh)
                            {
                                // Requests ten normal trips from index zero, sorted by start date
                                // descending, limited to the Completed, Cancelled, Confirmed and
                                // Expired statuses.
                                var tripCriteria = TripsCriteria.CreateTripCriteria(0, 10,
                                    new TripsSorting(TripSortBy.TripStartDate, Direction.Desc),
                                    new List<int>
                                        {(int)TripStatus.Completed, (int)TripStatus.Cancelled, (int)TripStatus.Confirmed, (int)TripStatus.Expired},
                                    tripType: TripType.Normal);

                                var response = await Context.TripService.GetMyOwnerTrips(tripCriteria);

                                // Fewer than ten results means the last page was reached, so the
                                // load-more controls are hidden; for example, seven trips returned
                                // hides them, while ten keeps them shown, and the next load-more
                                // may then return none and hide them.
                                if (response.Data.Count < 10)
                                {
                                    Context.IsCompletedTripsLoadMoreVisible = false;
                                    Context.HideLoadMore = true;
                                }
                                else
                                {
                                    Context.IsCompletedTripsLoadMoreVisible = true;
                                    Context.HideLoadMore = false;
                                }

                                Context.CompletedTrips.Clear();
                                Context.CompletedTrips = response.Data.ConvertAll(tripToObservableTripConverter);
                            }
                            else if (_loadMore)
                            {
                                // The start index is the number of trips already held; with 20 in
                                // the list, the next ten after those 20 are requested.
                                var tripCriteria = TripsCriteria.CreateTripCriteria(Context.CompletedTrips.Count, 10,
                                    new TripsSorting(TripSortBy.TripStartDate, Direction.Desc),
                                    new List<int>
                                        {(int)TripStatus.Completed, (int)TripStatus.Cancelled, (int)TripStatus.Confirmed, (int)TripStatus.Expired},
                                    tripType: TripType.Normal);

                                var response = await Context.TripService.GetMyOwnerTrips(tripCriteria);

                                if (response.Data.Count < 10)
                                {
                                    Context.IsCompletedTripsLoadMoreVisible = false;
                                    Context.HideLoadMore = true;
                                }
                                else
                                {
                                    Context.IsCompletedTripsLoadMoreVisible = true;
                                    Context.HideLoadMore = false;
                                }

                                // Merging compares TripCode, so a trip that comes back again in
                                // the new page is not added a second time.
                                Context.CompletedTrips = UpdateMergedList(Context.CompletedTrips,
                                    response.Data.ConvertAll(tripToObservableTripConverter));
                            }

                            // Runs after either branch and also when neither fetched, ordering by
                            // TripFrom as ordinal strings and then reversing, which gives
                            // descending order.
                            Context.CompletedTrips.Sort((firstTrip, secondTrip) =>
                                string.Compare(firstTrip.TripFrom, secondTrip.TripFrom, StringComparison.Ordinal));
                            Context.CompletedTrips.Reverse();

                            // A new ObservableCollection is built from the sorted list, so the
                            // view receives a fresh collection rather than changes to the old one.
                            Context.OwnerTrips =
                                new System.Collections.ObjectModel.ObservableCollection<OwnerTripsObservable>(
                                    Context.CompletedTrips);

                            break;

                        case 1:
                            Converter<NormalBookingOwner, BookingOwner> bookingToObservableBookingConverter =
                                booking => new BookingOwner(booking);

                            var ownerRequestGenericEqualityComparer = new GenericEqualityComparer<BookingOwner>(
                                (first, second) => first.BookingCode == second.BookingCode,
                                bookingOwner => bookingOwner.BookingCode.GetHashCode());
                            
                            // Same paging rules as the trip tab, applied to the booking list and
                            // its own load-more flag.
                            if (Context.CanceledBookings.Count == 0 || _forceRefresh)
                            {
                                // Fetches the first ten owner bookings in the Expired, Confirmed
                                // and Cancelled statuses.
                                var bookingCriteria = BookingCriteria.CreateBookingCriteria(0, 10, new Sorting(2), new List<int>
                                {
                                    (int) BookingStatus.Expired, (int) BookingStatus.Confirmed,
                                    (int) BookingStatus.Cancelled
                                });

                                var response = await Context.BookingService.GetOwnerBookings(bookingCriteria);

                                if (response.Data.Count < 10)
                                {
                                    Context.IsCanceledBookingsLoadMoreVisible = false;
                                    Context.HideLoadMore = true;
                                }
                                else
                                {
                                    Context.IsCanceledBookingsLoadMoreVisible = true;
                                    Context.HideLoadMore = false;
                                }

                                Context.CanceledBookings.Clear();
                                Context.CanceledBookings = response.Data.ConvertAll(bookingToObservableBookingConverter);

                            }
                            else if (_loadMore)
                            {
                                // Starts after the bookings already held, as the trip branch does
                                // with its count.
                                var bookingCriteria = BookingCriteria.CreateBookingCriteria(Context.CanceledBookings.Count, 10, new Sorting(2), new List<int>
                                {
                                    (int) BookingStatus.Expired, (int) BookingStatus.Confirmed,
                                    (int) BookingStatus.Cancelled
                                });

                                var response = await Context.BookingService.GetOwnerBookings(bookingCriteria);

                                if (response.Data.Count < 10)
                                {
                                    Context.IsCanceledBookingsLoadMoreVisible = false;
                                    Context.HideLoadMore = true;
                                }
                                else
                                {
                                    Context.IsCanceledBookingsLoadMoreVisible = true;
                                    Context.HideLoadMore = false;
                                }

                                // Merging compares BookingCode, so a booking that appears again in
                                // the new page is not duplicated.
                                Context.CanceledBookings = UpdateMergedList(Context.CanceledBookings,
                                    response.Data.ConvertAll(bookingToObservableBookingConverter));
                            }

                            // Filtering a copy leaves CanceledBookings intact, so later load-more
                            // offsets still match the number of items fetched.
                            var visibleRequests = new List<BookingOwner>(Context.CanceledBookings);
                            // Keeps only bookings in the three requested statuses, the same set
                            // sent in the criteria.
                            visibleRequests.RemoveAll(canceledBooking =>
                                canceledBooking.BookingStatus is not ((int) BookingStatus.Expired
                                    or (int) BookingStatus.Confirmed or (int) BookingStatus.Cancelled));

                            // Drops bookings whose trip is already listed as a completed trip; a
                            // booking with no TripSummary compares a null code, so it is dropped
                            // only if some completed trip has a null TripCode. If CompletedTrips
                            // is empty, nothing is removed.
                            visibleRequests.RemoveAll(canceledBooking =>
                                Context.CompletedTrips.FirstOrDefault(completedTrip =>
                                    completedTrip.TripCode ==
                                    canceledBooking.TripSummary?.TripCode) != null);

                            // Sorts by BookingDate ascending and then reverses, so the newest
                            // requests come first.
                            visibleRequests.Sort((firstBooking, secondBooking) =>
                                firstBooking.BookingDate.CompareTo(secondBooking.BookingDate));
                            visibleRequests.Reverse();

                            Context.OwnerRequests =
                                new System.Collections.ObjectModel.ObservableCollection<BookingOwner>(
                                    visibleRequests);

                            break;
                    }

                    break;
            }

            // Reached on every path that completes without an exception, including guest roles and
            // unmatched tab indexes.
            Context.HideLoading();
        }
    }
}
