/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickUpInspectionPage : ContentPage
    {
        public PickUpInspectionPage()
        {
            // Builds the controls declared in the XAML; anything touching them must come after
            // this call.
            InitializeComponent();
        }
    }
}
