/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * builds that markup.
 */
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BranchDetailsPage : ContentPage
    {
        public BranchDetailsPage()
        {
            // Creates the controls declared in the page's XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
