/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class RentersInfoPage : ContentPage
    {
        public RentersInfoPage()
        {
            // Loads the controls declared in the paired XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
