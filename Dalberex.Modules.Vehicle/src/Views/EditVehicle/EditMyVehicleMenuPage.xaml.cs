/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.EditVehicle
{
    public sealed partial class EditMyVehicleMenuPage : ContentPage
    {
        public EditMyVehicleMenuPage()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
