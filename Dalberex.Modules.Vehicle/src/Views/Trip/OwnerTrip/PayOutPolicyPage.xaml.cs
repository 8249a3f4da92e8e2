/*
 * Code-behind for a XAML-compiled content page whose only behaviour is loading the markup it
 * declares.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayOutPolicyPage : ContentPage
    {
        public PayOutPolicyPage()
        {
            // Builds the XAML-declared controls; named elements are unavailable until this runs.
            InitializeComponent();
        }
    }
}
