/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public sealed partial class AddVehicleLicensePage : Xamarin.Forms.ContentPage
    {
        #region  .ctor 🚀
        /// <summary>
        /// Without InitializeComponent, the XAML-defined content never loads.
        /// </summary>
        public AddVehicleLicensePage() => InitializeComponent();
        #endregion
    }
}
