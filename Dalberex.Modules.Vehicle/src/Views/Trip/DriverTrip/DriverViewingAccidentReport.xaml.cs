/*
 * A Xamarin.Forms page whose only code loads its layout from XAML.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverViewingAccidentReport : ContentPage
    {
        public DriverViewingAccidentReport()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
