/*
 * Asks the owner to confirm unpublishing a vehicle from the edit menu, using a message chosen from
 * the owner's trips. On confirm, it unpublishes the vehicle, shows an update alert and resets
 * navigation to the owner home page. UnPublishingVehicleAlertMessage fetches trips in four
 * statuses through the trip service, using criteria from CreateTripCriteria sorted by start date
 * descending. It picks one of four messages based on whether any trip is ongoing and whether any
 * other trip exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    internal class UnPublishCommandHandeler : BaseCommandHandler<EditMyVehicleMenuPageViewModel>
    {
        public UnPublishCommandHandeler(EditMyVehicleMenuPageViewModel context) : base("Vehicle", nameof(UnPublishCommandHandeler), context) { }

        private async Task<string> UnPublishingVehicleAlertMessage()
        {
            Context.ShowLoading();
            // Cancelled trips are fetched too, so they count toward the upcoming flag below.
            var Triptatuses = new List<int>() { (int)TripStatus.Cancelled, (int)TripStatus.DriverInitiatedPickup, (int)TripStatus.NotStarted, (int)TripStatus.Ongoing };
            var tripsResponse = (await Context.TripService.GetMyOwnerTrips(CreateTripCriteria(Triptatuses, TripSortBy.TripStartDate))).Data;


            Context.HideLoading();
            // Any fetched trip that is not Ongoing counts as upcoming, Cancelled ones included.
            // Example: one Ongoing and one NotStarted trip set both flags and give
            // oneUpComingOneOnGoingUnPublishMessage, while no trips give
            // noUpComingNoOnGoingUnPublishMessage.
            bool CheckForTripsOnGoing = tripsResponse.FirstOrDefault(s => s.TripStatus == (int)TripStatus.Ongoing) is not null;
            bool CheckForTripsUpComing = tripsResponse.FirstOrDefault(s => s.TripStatus != (int)TripStatus.Ongoing) is not null;
            if (!CheckForTripsUpComing && !CheckForTripsOnGoing)
            {
                return AppResource.noUpComingNoOnGoingUnPublishMessage;
            }
            else if (!CheckForTripsUpComing && CheckForTripsOnGoing)
            {
                return AppResource.noUpComingOneOnGoingUnPublishMessage;
            }
            else if (CheckForTripsUpComing && !CheckForTripsOnGoing)
            {
                return AppResource.oneUpComingNoOnGoingUnPublishMessage;
            }
            // The remaining case, where both flags are true.
            return AppResource.oneUpComingOneOnGoingUnPublishMessage;
        }

        private TripsCriteria CreateTripCriteria(List<int> tripStatuses, TripSortBy sortBy)
        {
            var sort = new TripsSorting(sortBy, Direction.Desc);

            TripsCriteria tripsCriteria = new TripsCriteria()
            {
                TripStatuses = tripStatuses,
                Sorting = sort
            };
            return tripsCriteria;
        }

        protected override async Task DoHandle()
        {

            // The message is awaited first, so the trip lookup finishes before the dialog opens;
            // choosing cancel leaves the vehicle published.
            if (await Context.PageDialogService.DisplayAlertAsync(null, await UnPublishingVehicleAlertMessage(), AppResource.confirm, AppResource.cancel))
            {
                Context.ShowLoading();
                // Passing false unpublishes; the null-conditional sends a null code when MyVehicle
                // is null.
                await Context.VehicleService.PublishVehicle(Context.MyVehicle?.VehicleCode, false);
                await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                // The leading slash makes this an absolute navigation, which replaces the
                // navigation stack with the owner home page.
                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                Context.HideLoading();
            }

        }

    }
}
