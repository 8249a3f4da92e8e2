/*
 * Xamarin.Forms page whose constructor only builds the user interface declared in its XAML markup.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public sealed partial class AddVehicleInfoPage : ContentPage
    {
        public AddVehicleInfoPage()
        {
            InitializeComponent();
        }
    }
}
