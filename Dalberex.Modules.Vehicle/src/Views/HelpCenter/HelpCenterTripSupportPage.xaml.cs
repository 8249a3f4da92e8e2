/*
 * A Xamarin.Forms page with no logic beyond loading its XAML layout.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.HelpCenter
{
    public partial class HelpCenterTripSupportPage : ContentPage
    {
        public HelpCenterTripSupportPage()
        {
            InitializeComponent();
        }
    }
}
