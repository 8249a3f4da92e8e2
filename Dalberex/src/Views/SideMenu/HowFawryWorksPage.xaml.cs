/*
 * Xamarin.Forms page whose layout comes entirely from its paired XAML.
 */
using Xamarin.Forms;

namespace Dalberex.Views.SideMenu
{
    public partial class HowFawryWorksPage : ContentPage
    {
        public HowFawryWorksPage()
        {
            // Builds the XAML-defined content; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
