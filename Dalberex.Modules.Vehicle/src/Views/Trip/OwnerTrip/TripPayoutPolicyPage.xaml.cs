/*
 * Xamarin.Forms page code-behind whose constructor only builds the layout declared in its XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class TripPayoutPolicyPage : global::Xamarin.Forms.ContentPage
    {
        public TripPayoutPolicyPage()
        {
            InitializeComponent();
        }
    }
}
