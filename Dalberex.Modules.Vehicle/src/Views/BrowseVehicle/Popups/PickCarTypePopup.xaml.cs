/*
 * Code-behind for a popup whose layout is defined in XAML compiled at build time, deriving from
 * PickCarTypePopupBase.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickCarTypePopup : PickCarTypePopupBase
    {
        public PickCarTypePopup()
        {
            // Builds the controls declared in the paired XAML; without this call the popup shows
            // nothing.
            InitializeComponent();
        }
    }
}
