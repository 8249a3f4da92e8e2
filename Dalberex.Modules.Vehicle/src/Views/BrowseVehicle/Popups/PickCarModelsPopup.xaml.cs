/*
 * Popup view whose XAML is compiled at build time; its constructor only builds the XAML-defined
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickCarModelsPopup : PickCarModelsPopupBase
    {
        public PickCarModelsPopup()
        {
            // Builds the element tree from the XAML, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
