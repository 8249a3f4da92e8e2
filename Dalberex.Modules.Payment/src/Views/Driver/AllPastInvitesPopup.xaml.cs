/*
 * Popup page whose layout comes from build-compiled XAML, with its reactive base typed to the
 * past-invites view model.
 */
using Dalberex.Modules.Payment.ViewModels.Driver;
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AllPastInvitesPopup : ReactivePopUpPage<AllPastInvitesPopupViewModel>
    {
        public AllPastInvitesPopup()
        {
            // Builds the XAML-defined elements; they exist only after this call.
            InitializeComponent();
        }
    }
}
