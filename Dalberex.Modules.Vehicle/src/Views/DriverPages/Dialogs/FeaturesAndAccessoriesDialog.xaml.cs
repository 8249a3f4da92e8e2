/*
 * Code-behind for a PancakeView whose content is declared in XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class FeaturesAndAccessoriesDialog : Xamarin.Forms.PancakeView.PancakeView
    {
        public FeaturesAndAccessoriesDialog()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
