/*
 * Result categories for GPS and permission failures, address lookup outcomes, API errors,
 * connectivity, timeouts and an uncategorized fallback.
 */
namespace Dalberex.Common.Services
{
    public enum ResponseType
    {
        GpsDisabled,
        NoLocationPermission,
        UnableToDetectLocation,
        NoAddressFound,
        AddressFound,
        OutsideDevelopmentCountry,
        ServiceInudstry,
        ApiError,
        NotConnected,
        RequestTimedOut,
        Uncategorized
    }
}
