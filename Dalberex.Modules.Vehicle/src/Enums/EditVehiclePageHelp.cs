/*
 * Help topics for the vehicle editor: Pricing 0, Preferences 1, Availability 2.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum EditVehiclePageHelp
    {
        Pricing = 0,
        Preferences,
        Availability
    }
}
