/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AddVehicleSubmissionSuccessfulPage : ContentPage
    {
        public AddVehicleSubmissionSuccessfulPage()
        {
            // Builds the page's elements from its XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
