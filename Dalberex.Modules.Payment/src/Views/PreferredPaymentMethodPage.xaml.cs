/*
 * Declares a Xamarin.Forms reactive page typed to PreferredPaymentMethodPageViewModel, whose
 * constructor loads the page's XAML layout.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;
using Xamarin.Forms;

namespace Dalberex.Modules.Payment.Views
{
    public sealed partial class PreferredPaymentMethodPage : ReactiveContentPage<PreferredPaymentMethodPageViewModel>
    {
        public PreferredPaymentMethodPage()
        {
            // Builds the XAML-declared controls, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}
