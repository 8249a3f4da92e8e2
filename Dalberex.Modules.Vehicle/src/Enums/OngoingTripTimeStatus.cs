/*
 * Trip timing states, listed from Before to After, with separate values for the main period and
 * for an extension.
 */
namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public enum OngoingTripTimeStatus
    {
        Before,
        OngoingCountDown,
        NearEnd,
        ExtendedCountDown,
        NearEndExtended,
        DuringMain,
        LastDayOfMain,
        DuringExtension,
        LastDayOfExtension,
        After
    }
}
