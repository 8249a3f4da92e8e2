/*
 * Xamarin.Forms page whose XAML is compiled at build time, typed to its view model through the
 * reactive base page.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;

using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class HowInvitesWorkPage : ReactiveContentPage<HowInvitesWorkPageViewModel>
    {
        /// <summary>
        /// Builds the controls declared in the XAML markup.
        /// </summary>
        public HowInvitesWorkPage() => InitializeComponent();
    }
}
