using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PaymentTransactionDetailsPage
        : ReactiveContentPage<PaymentTransactionDetailsPageViewModel>
    {
    }
}
