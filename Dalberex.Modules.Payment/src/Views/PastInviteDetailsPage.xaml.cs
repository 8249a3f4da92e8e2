/*
 * Code-behind for a XAML page typed to PastInviteDetailsPageViewModel through a reactive page
 * base; it only loads its markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PastInviteDetailsPage : ReactiveContentPage<PastInviteDetailsPageViewModel>
    {
        public PastInviteDetailsPage()
        {
            // Builds the visual tree from the XAML, which the XamlCompilation attribute compiles
            // at build time.
            InitializeComponent();
        }
    }
}
