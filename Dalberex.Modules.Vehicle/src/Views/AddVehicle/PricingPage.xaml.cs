/*
 * Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PricingPage : ContentPage
    {
        public PricingPage()
        {
            // Builds the XAML-declared controls, so they must not be used before this call.
            InitializeComponent();
        }
    }
}
