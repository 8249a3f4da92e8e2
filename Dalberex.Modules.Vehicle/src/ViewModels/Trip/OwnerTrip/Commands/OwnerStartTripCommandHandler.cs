/*
 * Starts a trip from the owner side when the owner accepts the inspection. It refuses to start if
 * the trip's start time is more than the configured number of hours away, and shows that limit and
 * the localized start time. Otherwise it calls OwnerStartTrip, sends an "Inspection Accepted"
 * analytics event with the user's and the trip's properties, and navigates to the trip-started
 * page as a new stack.
 */
using Core.FE.XAM.Extensions;
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Settings;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Vehicle.Converters;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Segment;
using Segment.Model;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;

public sealed class OwnerStartTripCommandHandler : BaseCommandHandler<OwnerStartTripPageViewModel>
{
    public OwnerStartTripCommandHandler(OwnerStartTripPageViewModel context) : base("Vehicle", nameof(OwnerStartTripCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();

        // Stored before the time check, so the trip details are set even when the start is
        // refused.
        Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);

        int blockTime = Context.ConfigurationsManager.Configurations.Vehicle.DurationToBlockPickUpBeforeStartTimeInHours;
        var tripStartDate = new DateTimeHandler(Context.OwnerTripDetails.TripFrom);

        // With a limit of 2 hours, a start 3.5 hours away is refused and one 1.5 hours away
        // proceeds. A start time already past gives a negative difference and also proceeds.
        if ((tripStartDate.Date - DateTime.Now).TotalHours > blockTime)
        {
            await PageDialogService.DisplayAlertAsync(AppResource.cantStartNowTitle, string.Format(AppResource.cantStartNowMessage, blockTime, tripStartDate.Localized), Core.FE.XAM.Resources.AppResource.ok);
            // There is no finally block here, so the loading indicator is hidden before the early
            // return.
            Context.HideLoading();
            return;
        }

        await Context.TripService.OwnerStartTrip(Context.OwnerTripDetails.TripCode);

        var settings = await Context.UserSettingsManager.GetSettings();

        // The property groups are flattened into a single property set before tracking, under the
        // user's sanitized Segment id.
        Analytics.Client.Track(settings.GetSanitizedUserSettingsSegmentId(), "Inspection Accepted", new Properties
        {
            { "Accepted By", settings.GetUserDataProperties() },
            { "Trip Accepted", Context.OwnerTripDetails.GetOwnerDetailsProperties() },
        }.Flatten(), Dalberex.Common.Settings.Settings.SegmentContext);

        await NavigationService.NavigateAsync("/NavigationPage/Trip_OwnerTripStartedSuccessfully");

        Context.HideLoading();
    }
}
