/*
 * Loads the page's visual tree from its XAML at runtime, then looks up five named Grid elements in
 * that tree and stores them in the page's button members.
 */
using System.Reactive;
using System.Reactive.Linq;
using Core.FE.XAM.CommonTypes.Services.XamarinEssentials;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views
{
    public sealed partial class ContactLinksPage : ReactiveContentPage<ContactLinksPageViewModel>
    {
        #region Private Methods

        private void __InitComponentRuntime()
        {
            // This must run before the lookups below, since they search the tree this call builds.
            this.LoadFromXaml(typeof(ContactLinksPage));

            // Each name must match an x:Name in the page's XAML, and that element must be a Grid.
            CallUsButton = this.FindByName<Grid>(nameof(CallUsButton));
            GoToWhatsAppButton = this.FindByName<Grid>(nameof(GoToWhatsAppButton));
            GoToTelegramButton = this.FindByName<Grid>(nameof(GoToTelegramButton));
            GoToFacebookButton = this.FindByName<Grid>(nameof(GoToFacebookButton));
            GoToInstagramButton = this.FindByName<Grid>(nameof(GoToInstagramButton));
        }

        #endregion
    }
}
