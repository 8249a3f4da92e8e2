/*
 * Closes ReactiveResultPopUpPage over CreditCardChoicePopUpPageViewModel and bool? as a single
 * non-generic base class, adding no members of its own.
 */
using Core.FE.XAM.Pages.Reactive;

using Dalberex.Modules.Payment.ViewModels.Popups;

using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CreditCardChoicePopUpBase : ReactiveResultPopUpPage<CreditCardChoicePopUpPageViewModel, bool?>
    {
    }
}
