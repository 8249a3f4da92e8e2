/*
 * Code-behind for a compiled XAML page whose base page is typed to
 * ManagePaymentMethodsPageViewModel.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ManagePaymentMethodsPage : ReactiveContentPage<ManagePaymentMethodsPageViewModel>
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the XAML, so it must run before they
        /// are used.
        /// </summary>
        public ManagePaymentMethodsPage() => InitializeComponent();
    }
}
