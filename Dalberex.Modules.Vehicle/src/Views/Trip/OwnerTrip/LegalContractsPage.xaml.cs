/*
 * Xamarin.Forms page that only builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public sealed partial class LegalContractsPage : ContentPage
    {
        public LegalContractsPage()
        {
            // Generated method that creates the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
