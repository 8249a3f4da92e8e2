/*
 * Code-behind for a page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarPickupPage
    {
        public CarPickupPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
