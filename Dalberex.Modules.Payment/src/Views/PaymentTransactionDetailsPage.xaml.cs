/*
 * Code-behind for a reactive XAML page typed to PaymentTransactionDetailsPageViewModel; its only
 * work is loading its markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;

namespace Dalberex.Modules.Payment.Views
{
    public sealed partial class PaymentTransactionDetailsPage
        : ReactiveContentPage<PaymentTransactionDetailsPageViewModel>
    {
        public PaymentTransactionDetailsPage()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
