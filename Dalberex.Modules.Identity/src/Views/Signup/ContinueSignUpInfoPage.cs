using Core.FE.XAM;
using Core.FE.XAM.Command;
using Core.FE.XAM.Extension;
using Core.FE.XAM.Helpers;
using Core.FE.XAM.Loading;
using Core.FE.XAM.Logging;
using Core.FE.XAM.Messaging;
using Core.FE.XAM.Navigation;
using Core.FE.XAM.Navigation.Parameters;
using Core.FE.XAM.Navigation.Relative;
using Core.FE.XAM.Pages.Modal;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Pages.Result;
using Core.FE.XAM.Validations;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models;
using Dalberex.Common.Services;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using Dalberex.Modules.Identity.Views.Login;
using Newtonsoft.Json;
using Prism.Events;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.Views.Signup
{
    public sealed partial class ContinueSignUpInfoPage : ReactiveContentPage<ContinueSignUpInfoPageViewModel>
    {
    }
}
