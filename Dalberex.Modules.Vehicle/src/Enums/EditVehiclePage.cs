/*
 * Sections of the vehicle editor, numbered from 0 for VehicleInfo to 10 for VehicleCalendar in
 * declaration order.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum EditVehiclePage
    {
        VehicleInfo = 0,
        VehicleImages,
        VehicleSpecs,
        VehicleDelivery,
        VehiclePricing,
        VehicleLicense,
        VehiclePreferences,
        VehicleInsurance,
        TripHistory,
        VehicleAutoCareInspection,
        VehicleCalendar
    }
}
