/*
 * Xamarin.Forms page code-behind whose constructor only builds the XAML-declared layout.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public partial class CarOwnerProfilePage : ContentPage
    {
        public CarOwnerProfilePage()
        {
            InitializeComponent();
        }
    }
}
