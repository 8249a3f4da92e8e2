using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Core.FE.XAM.Pages.Reactive;

using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ChangePasswordPage : ReactiveContentPage<ChangePasswordPageViewModel>
    {

    }
}
