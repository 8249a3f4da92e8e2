/*
 * Code-behind for a compiled-XAML page; its constructor only loads the markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverReferralCodePage
    {
        public DriverReferralCodePage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
