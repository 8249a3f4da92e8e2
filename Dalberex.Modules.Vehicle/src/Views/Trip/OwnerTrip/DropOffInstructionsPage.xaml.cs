/*
 * Code-behind for a Xamarin.Forms page whose whole content is declared in its build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropOffInstructionsPage : ContentPage
    {
        public DropOffInstructionsPage()
        {
            // Builds the XAML-declared content; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
