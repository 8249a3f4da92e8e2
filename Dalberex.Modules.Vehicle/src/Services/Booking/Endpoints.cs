/*
 * Named numeric failure codes for booking and earnings calls; each value is explicit, so casting a
 * matching integer yields its member, and unlisted numbers match none.
 */
namespace Dalberex.Modules.Vehicle.Services.Booking
{
    public enum Endpoints
    {
        VehicleIsAlreadyBookedForSelectedPeriod = 210,
        VehicleWasNotFound = 211,
        YourDriverLicensIsExpiredOrWasNotFound = 212,
        SubscriptionIsNotAvailableInYourLocation = 216,
        SubscriptionLimitReached = 217,
        SubscriptionIsNotValid = 218,
        SubscriptionIsNotValidForSelectedPeriod = 219,
        CanNotCalculateEarningsForSuchGeolocation = 344
    }
}
