/*
 * A Xamarin.Forms page with no logic; InitializeComponent builds its XAML-declared content.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class AddVehicleCarVerifiedPage : ContentPage
    {
        public AddVehicleCarVerifiedPage()
        {
            InitializeComponent();
        }
    }
}
