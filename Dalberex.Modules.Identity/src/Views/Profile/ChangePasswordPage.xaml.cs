/*
 * Code-behind for a Xamarin.Forms page typed to ChangePasswordPageViewModel through the reactive
 * page base, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public sealed partial class ChangePasswordPage : ReactiveContentPage<ChangePasswordPageViewModel>
    {
        public ChangePasswordPage ()
        {
            // Builds the controls declared in the XAML; named elements stay null until this
            // returns.
            InitializeComponent();
        }
    }
}
