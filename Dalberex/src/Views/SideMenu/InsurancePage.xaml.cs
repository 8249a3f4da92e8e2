/*
 * Xamarin.Forms page whose whole content is declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    public partial class InsurancePage : ContentPage
    {
        public InsurancePage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
