/*
 * Creates a Xamarin.Forms content page whose layout and controls come from its XAML markup.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class RentersInfoPage : ContentPage
    {
        public RentersInfoPage()
        {
            // Loads the XAML-defined content; controls declared there exist only after this call.
            InitializeComponent();
        }
    }
}
