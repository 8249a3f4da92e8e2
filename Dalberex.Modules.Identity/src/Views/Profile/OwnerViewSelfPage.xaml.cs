/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerViewSelfPage : ContentPage
    {
        public OwnerViewSelfPage ()
        {
            // Builds the XAML-declared controls; named elements stay null until this call returns.
            InitializeComponent ();
        }
    }
}
