/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVehicleTutorial : ContentPage
    {
        public AddVehicleTutorial()
        {
            // Builds the XAML-declared controls; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
