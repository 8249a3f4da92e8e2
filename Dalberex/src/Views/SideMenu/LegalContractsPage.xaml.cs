/*
 * Xamarin.Forms page whose content comes from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    public sealed partial class LegalContractsPage : ContentPage
    {
        public LegalContractsPage()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            this.InitializeComponent();
        }
    }
}
