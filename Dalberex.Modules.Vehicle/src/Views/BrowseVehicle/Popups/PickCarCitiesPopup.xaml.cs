/*
 * Code-behind for a XAML-defined view whose markup is compiled at build time; it adds nothing
 * beyond its base class except loading that markup.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickCarCitiesPopup : PickCarCitiesPopupBase
    {
        public PickCarCitiesPopup()
        {
            // Builds the elements declared in the paired XAML, so they exist before anything uses
            // them.
            InitializeComponent();
        }
    }
}
