/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
namespace Dalberex.Modules.Vehicle.Views.Controls {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public sealed partial class MyVehicleCard : global::Xamarin.Forms.ContentView {
        
        public MyVehicleCard() {
            // Creates the elements declared in XAML; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
