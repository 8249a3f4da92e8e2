/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class AddVehicleImagesPage : ContentPage
    {
        public AddVehicleImagesPage() => InitializeComponent();
    }
}
