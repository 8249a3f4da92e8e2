/*
 * Xamarin.Forms page whose constructor loads its XAML layout, then runs BindInspectionData.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverPickUpPage : ContentPage
    {
        public DriverPickUpPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, once the page's XAML elements exist.
            BindInspectionData();
        }
    }
}
