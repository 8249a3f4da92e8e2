/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleInsurancePage : ContentPage
    {
        public VehicleInsurancePage()
        {
            // Builds the XAML-defined controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
