/*
 * Builds the filters page: loads its XAML markup, then runs InitializeLayout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseFiltersPage : ContentPage
    {
        public BrowseFiltersPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, once the XAML elements exist.
            InitializeLayout();
        }
    }
}
