/*
 * Code-behind for a XAML page compiled at build time, typed to its view model through the reactive
 * base page.
 */
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ImageAndEmailPage : ReactiveContentPage<ViewModels.Profile.ImageAndEmailPageViewModel>
    {
        public ImageAndEmailPage()
        {
            // Builds the page from its compiled XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
