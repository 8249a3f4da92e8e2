using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.ViewModels.Login;

namespace Dalberex.Modules.Identity.Views.Login
{
    public sealed partial class LoginPage : ReactiveContentPage<LoginPageViewModel>
    {
    }
}
