/*
 * Modes for opening vehicle details. ChangeDatesMode is set to 3, so 2 is skipped, None lands at 7
 * and FromDeepLink at 11.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum BrowseVehicleDetailsMode
    {
        FromBrowseMode,
        FromSearchMode,
        ChangeDatesMode = 3,
        FromOwnerMode,
        ViewOngoingTripCarDetails,
        ViewOwnerTripDetails,
        None,
        ViewOwnerUpComingTrip,
        FromPushNotification,
        ViewOnly,
        FromDeepLink,
    }
}
