/*
 * Code-behind for a Xamarin.Forms page whose content is declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public sealed partial class OwnerViewingAccidentReport : ContentPage
    {
        public OwnerViewingAccidentReport()
        {
            // Builds the XAML-declared controls; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
