/*
 * Code-behind for a ContentView whose whole layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls {
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripCardNew : ContentView {
        public TripCardNew() {
            // Builds the visual tree defined in XAML, so named elements are unavailable before
            // this call.
            this.InitializeComponent();
        }
    }
}
