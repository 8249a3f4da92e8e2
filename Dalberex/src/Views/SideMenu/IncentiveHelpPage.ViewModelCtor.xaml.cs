/*
 * Builds the incentive help page around a supplied view model that serves as its binding source.
 */
using Dalberex.ViewModels.SideMenu;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class IncentiveHelpPage
    {
        public IncentiveHelpPage(IncentiveHelpPageViewModel viewModel)
        {
            // Set before InitializeComponent so the XAML bindings find the view model while the
            // page loads.
            BindingContext = viewModel;
            InitializeComponent();
        }
    }
}
