/*
 * Declares a sealed popup view whose XAML markup is compiled ahead of time and loaded when the
 * view is constructed.
 */
namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public sealed partial class PickCarMakesPopup : Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups.PickCarMakesPopupBase
    {
        public PickCarMakesPopup ()
        {
            // Builds the controls declared in the paired XAML file, so they exist before anything
            // uses the popup.
            this.InitializeComponent ();
            return;
        }
    }
}
