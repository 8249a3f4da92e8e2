/*
 * String constants used as keys, each equal to its own identifier through nameof, declared on the
 * add-vehicle pages and the pricing page.
 */
namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class AddVehicleInfoPage
    {
        /// <summary>
        /// Renaming this constant changes the key string. The vehicle list view model passes the
        /// literal "AddVehicleInfoPageMode", so the two must stay equal.
        /// </summary>
        public const string AddVehicleInfoPageMode = nameof(AddVehicleInfoPageMode);
        public const string Vehicle = nameof(Vehicle);
    }

    public partial class AddVehicleImagesPage
    {
        public const string AddVehicleImagesPageMode = nameof(AddVehicleImagesPageMode);
        public const string Vehicle = nameof(Vehicle);
    }

    public partial class AddVehicleLicensePage
    {
        public const string AddVehicleLicensePageMode = nameof(AddVehicleLicensePageMode);
        public const string Vehicle = nameof(Vehicle);
    }

    public partial class AddVehicleSpecsPage
    {
        public const string AddVehicleSpecsPageMode = nameof(AddVehicleSpecsPageMode);
        public const string Vehicle = nameof(Vehicle);
    }

    public partial class PricingPage
    {
        public const string PricingPageMode = nameof(PricingPageMode);
    }
}
