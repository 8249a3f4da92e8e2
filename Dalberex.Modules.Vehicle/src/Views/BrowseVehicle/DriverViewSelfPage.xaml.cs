/*
 * Code-behind for a XAML-compiled page whose constructor only builds the components declared in
 * its markup.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverViewSelfPage
    {
        public DriverViewSelfPage()
        {
            InitializeComponent();
        }
    }
}
