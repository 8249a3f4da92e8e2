/*
 * String keys shared across the vehicle module: general keys, navigation parameter names, state
 * manager keys, a route key and accident-flow navigation parameters. It also has static accessors
 * that read localized strings from AppResource. The navigation and state manager classes alias
 * AppConstants values, so a key such as Vehicle is the same string whichever class names it.
 * Changing the literal in AppConstants changes every alias.
 */
namespace Dalberex.Modules.Vehicle
{
    public static class AppConstants
    {
        public const string MyVehicle = "MyVehicle";
        public const string Vehicle = "Vehicle";
        public const string VehicleCode = "VehicleCode";
        public const string AddVehicle = "AddVehicle";
        public const string AutoCareInspection = "AutoCareInspection";
        public const string TripPreferences = "TripPreferences";
        public const string AddSchedule = "AddSchedule";
        public const string Country = "Country";
        public const string EditMyVehicleMenuPageViewModel = "EditMyVehicleMenuPageViewModel";
    }

    public static class NavigationParameterConstants
    {
        public const string AddVehicleLicensePageMode = "AddVehicleLicensePageMode";
        /// <summary>
        /// The alias keeps the literal defined in one place. The page that passes a parameter and
        /// the page that reads it must agree on the string, whichever class they name it through.
        /// </summary>
        public const string Vehicle = AppConstants.Vehicle;
        public const string VehicleCode = AppConstants.VehicleCode;
    }

    public static class StateManagerConstants
    {
        public const string MyVehicle = AppConstants.MyVehicle;
        public const string AddVehicle = AppConstants.AddVehicle;
        public const string Country = AppConstants.Country;
    }

    public static class AppRouteKeys
    {
        public const string SelectedTab = "SelectedTab";
    }

    public static class TripI18N
    {
        /// <summary>
        /// Evaluated on every read rather than cached, so each access returns whatever AppResource
        /// gives at that moment.
        /// </summary>
        public static string back => Resources.AppResource.back;

        public static string returnTripAfterAddCar => Resources.AppResource.returnTripAfterAddCar;
    }

    public static class Translations
    {
        public static string Kms => Resources.AppResource.Kms;

        public static string KwdPerKm => Resources.AppResource.KwdPerKm;
    }
}

namespace Dalberex.Modules.Vehicle.ViewModels.AccidentFlow
{
    /// <summary>
    /// Keys for passing trip, vehicle, accident report and service center objects between pages of
    /// the accident flow.
    /// </summary>
    public static class NavigationParams
    {
        public const string ReportedTrip = "ReportedTrip";
        public const string TripDetails = "TripDetails";
        public const string VehicleDetails = "VehicleDetails";
        public const string StartTripModel = "StartTripModel";
        public const string ReportTripAccidentModel = "ReportTripAccidentModel";
        public const string TripAccidentReport = "TripAccidentReport";
        public const string SelectedServiceCenter = "SelectedServiceCenter";
        public const string SelectedServiceCenterBranch = "SelectedServiceCenterBranch";
    }
}

namespace Dalberex.Modules.Vehicle.Resources
{
    public static class Routes
    {
        /// <summary>
        /// A const copy of the referenced value, fixed at compile time.
        /// </summary>
        public const string VehicleDeliveryPageString = C.VEHICLE_DELIVERY_PAGE;
    }
}
