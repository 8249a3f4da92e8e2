/*
 * Plain content page whose constructor only loads its XAML, which the XamlCompilation attribute
 * compiles ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AddVehicleExpectedRevenuePage : ContentPage
    {
        public AddVehicleExpectedRevenuePage()
        {
            InitializeComponent();
        }
    }
}
