/*
 * Xamarin.Forms page whose constructor just loads its XAML layout.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.HelpCenter {
    public partial class MessageUsPage : ContentPage {
        public MessageUsPage() {
            InitializeComponent();
        }
    }
}
