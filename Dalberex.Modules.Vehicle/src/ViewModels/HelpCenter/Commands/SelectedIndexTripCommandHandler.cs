/*
 * Loads the trip list shown on the help-center trip support page for the tab picked by
 * SelectedTripTypeIndex, choosing owner or driver data by the user's role. The constructor empties
 * all six per-tab caches. DoHandle then fetches a tab's trips only when its cache is empty or a
 * refresh was forced, and merges the results into that cache by TripCode. It copies the cache into
 * OwnerTrips or Trips and sets the empty-state flags and text from it. Every run ends by resetting
 * the page's complaint and trip selections, calling Context.Clear and hiding the loading
 * indicator.
 */
#region Usings

using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Core.FE.XAM.Utilities;
using System.Collections.ObjectModel;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Common.Models.HelpCenter;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.Models.Trips;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using ReactiveUI;
using System;
using Core.FE.XAM.Validations;

#endregion

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands
{
    /// <summary>
    /// Command handler bound to the trip support page view model; the base arguments give the
    /// module name and the handler name.
    /// </summary>
    internal sealed class SelectedIndexTripCommandHandler : BaseCommandHandler<HelpCenterTripSupportPageViewModel>
    {
        /// <summary>
        /// When true, each branch refetches even if its cache already holds trips; when false, a
        /// non-empty cache is shown as is without a service call.
        /// </summary>
        private readonly bool _forceRefresh;

        public SelectedIndexTripCommandHandler(HelpCenterTripSupportPageViewModel context, bool forceRefresh) : base(
            "Vehicle", "SelectedIndexTripCommandHandler", context)
        {
            _forceRefresh = forceRefresh;
            // Emptying all six caches here means the Count == 0 tests in DoHandle normally succeed
            // on this instance's first run, so that run fetches whatever _forceRefresh is.
            Context.Ongoing.Clear();
            Context.UpComing.Clear();
            Context.Completed.Clear();

            Context.OwnerOngoing.Clear();
            Context.OwnerUpComing.Clear();
            Context.OwnerCompleted.Clear();
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // Only 0, 1 and 2 load anything; any other index skips straight to the reset steps
            // after the switch, leaving Trips, OwnerTrips and NoTrip untouched.
            switch (Context.SelectedTripTypeIndex)
            {
                case 0:
                    // A missing role is read as 1 before the cast; a role matching neither CarOwner,
                    // Admin nor Driver leaves Trips, OwnerTrips and NoTrip as they were.
                    switch ((UserRole)Context.userRole.GetValueOrDefault((int)UserRole.Driver))
                    {
                        case UserRole.CarOwner:
                        case UserRole.Admin:
                            // With a cached list and no forced refresh, no request is made and the
                            // cached trips are shown again.
                            if (Context.OwnerOngoing.Count == 0 || _forceRefresh)
                            {
                                // The first argument is the cache's current count, which is 0
                                // right after the constructor's clear. The status list {3} is what
                                // separates this request from the upcoming and completed ones,
                                // which pass {0, 1, 7} and {4, 5, 6, 2} with the same count, page
                                // value and end-date-descending sort.
                                var request = await Context.TripService.GetMyOwnerTrips(
                                    TripsCriteria.CreateTripCriteria(Context.OwnerOngoing.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 3 }, null, null, null, null));
                                // The merged list replaces the cache property itself, so the next
                                // run's Count check sees the fetched trips.
                                Context.OwnerOngoing = OwnerUpdateMergedList(Context.OwnerOngoing,
                                    request.Data.ConvertAll(b => new OwnerTripsObservable(b)));
                            }

                            // The ObservableCollection constructor copies the cache into a new
                            // instance, so the bound list is replaced rather than edited in place.
                            Context.OwnerTrips = new ObservableCollection<OwnerTripsObservable>(Context.OwnerOngoing);
                            Context.TripsExtendPage = Context.OwnerTrips.Count > 0;
                            // The empty-state text is set only when nothing was loaded; for
                            // example 0 trips gives TripsExtendPage false and the no-ongoing
                            // message, while 2 trips give true and an empty string.
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noOngoingTrips;
                            break;
                        // The driver branch mirrors the owner one but calls GetMyDriverTrips,
                        // wraps results in BaseTripsObservable and fills Trips instead of
                        // OwnerTrips.
                        case UserRole.Driver:
                            if (Context.Ongoing.Count == 0 || _forceRefresh)
                            {
                                var request = await Context.TripService.GetMyDriverTrips(
                                    TripsCriteria.CreateTripCriteria(Context.Ongoing.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 3 }, null, null, null, null));
                                Context.Ongoing = UpdateMergedList(Context.Ongoing,
                                    request.Data.ConvertAll(b => new BaseTripsObservable(b)));
                            }

                            Context.Trips = new ObservableCollection<BaseTripsObservable>(Context.Ongoing);
                            Context.TripsExtendPage = Context.Trips.Count > 0;
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noOngoingTrips;
                            break;
                    }
                    break;

                // Same role dispatch as tab 0, reading and writing the upcoming caches and using
                // the upcoming empty text.
                case 1:
                    switch ((UserRole)Context.userRole.GetValueOrDefault((int)UserRole.Driver))
                    {
                        case UserRole.CarOwner:
                        case UserRole.Admin:
                            if (Context.OwnerUpComing.Count == 0 || _forceRefresh)
                            {
                                var request = await Context.TripService.GetMyOwnerTrips(
                                    TripsCriteria.CreateTripCriteria(Context.OwnerUpComing.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 0, 1, 7 }, null, null, null, null));
                                Context.OwnerUpComing = OwnerUpdateMergedList(Context.OwnerUpComing,
                                    request.Data.ConvertAll(b => new OwnerTripsObservable(b)));
                            }

                            Context.OwnerTrips = new ObservableCollection<OwnerTripsObservable>(Context.OwnerUpComing);
                            Context.TripsExtendPage = Context.OwnerTrips.Count > 0;
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noUpcomingTrips;
                            break;
                        case UserRole.Driver:
                            if (Context.UpComing.Count == 0 || _forceRefresh)
                            {
                                var request = await Context.TripService.GetMyDriverTrips(
                                    TripsCriteria.CreateTripCriteria(Context.UpComing.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 0, 1, 7 }, null, null, null, null));

                                Context.UpComing = UpdateMergedList(Context.UpComing,
                                    request.Data.ConvertAll(b => new BaseTripsObservable(b)));
                            }

                            Context.Trips = new ObservableCollection<BaseTripsObservable>(Context.UpComing);
                            Context.TripsExtendPage = Context.Trips.Count > 0;
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noUpcomingTrips;
                            break;
                    }
                    break;

                // Same role dispatch again for the completed caches, with the four-value status
                // list and the completed empty text.
                case 2:
                    switch ((UserRole)Context.userRole.GetValueOrDefault((int)UserRole.Driver))
                    {
                        case UserRole.CarOwner:
                        case UserRole.Admin:
                            if (Context.OwnerCompleted.Count == 0 || _forceRefresh)
                            {
                                var request = await Context.TripService.GetMyOwnerTrips(
                                    TripsCriteria.CreateTripCriteria(Context.OwnerCompleted.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 4, 5, 6, 2 }, null, null, null, null));
                                Context.OwnerCompleted = OwnerUpdateMergedList(Context.OwnerCompleted,
                                    request.Data.ConvertAll(b => new OwnerTripsObservable(b)));
                            }

                            Context.OwnerTrips = new ObservableCollection<OwnerTripsObservable>(Context.OwnerCompleted);
                            Context.TripsExtendPage = Context.OwnerTrips.Count > 0;
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noCompletedTrips;
                            break;
                        case UserRole.Driver:
                            if (Context.Completed.Count == 0 || _forceRefresh)
                            {
                                var request = await Context.TripService.GetMyDriverTrips(
                                    TripsCriteria.CreateTripCriteria(Context.Completed.Count, 3,
                                        new TripsSorting(TripSortBy.TripEndDate, Direction.Desc),
                                        new List<int> { 4, 5, 6, 2 }, null, null, null, null));
                                Context.Completed = UpdateMergedList(Context.Completed,
                                    request.Data.ConvertAll(b => new BaseTripsObservable(b)));
                            }

                            Context.Trips = new ObservableCollection<BaseTripsObservable>(Context.Completed);
                            Context.TripsExtendPage = Context.Trips.Count > 0;
                            Context.NoTrip = Context.TripsExtendPage ? string.Empty : Resources.AppResource.noCompletedTrips;
                            break;
                    }
                    break;
            }

            // Collapsing the completed-types and message sections and setting both indexes to -1
            // means no trip or complaint type stays selected. An index picked on the previous tab
            // would otherwise point into the newly loaded list.
            Context.CompletedTypesExtendPage = false;
            Context.MessageUsExtendPage = false;
            Context.SelectedComplainTypeIndex = -1;
            Context.SelectedTripIndex = -1;
            // Rebuilding ComplainTypes from its own items gives the binding a new collection
            // instance holding the same entries.
            Context.ComplainTypes = new ObservableCollection<BaseLookup>(Context.ComplainTypes);
            Context.Clear();
            Context.HideLoading();
        }

        /// <summary>
        /// Delegates to CollectionHandler.UpdateMergedList with TripCode equality as the rule for
        /// matching an old trip to a new one; how matches and leftovers are combined is decided
        /// there.
        /// </summary>
        private static List<BaseTripsObservable> UpdateMergedList(IList<BaseTripsObservable> oldList,
            IEnumerable<BaseTripsObservable> newList) =>
            CollectionHandler.UpdateMergedList<BaseTripsObservable>(oldList, newList,
                (oldTrip, newTrip) => oldTrip.TripCode == newTrip.TripCode);

        /// <summary>
        /// Owner counterpart of UpdateMergedList, matching OwnerTripsObservable entries by TripCode
        /// in the same way.
        /// </summary>
        private static List<OwnerTripsObservable> OwnerUpdateMergedList(IList<OwnerTripsObservable> oldList,
            IEnumerable<OwnerTripsObservable> newList) =>
            CollectionHandler.UpdateMergedList<OwnerTripsObservable>(oldList, newList,
                (oldTrip, newTrip) => oldTrip.TripCode == newTrip.TripCode);
    }
}
