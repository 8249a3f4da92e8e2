/*
 * Code-behind whose constructor builds the popup from its XAML, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickVehicleSortPopup : PickVehicleSortPopupBase
    {
        public PickVehicleSortPopup()
        {
            // Creates the XAML-declared elements; fields for named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
