/*
 * Defines a popup page base typed to SendForgotPasswordPopUpViewModel, whose result is a nullable
 * tuple of confirmation flag, UserCountry and email.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.ViewModels.Login;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    public class SendForgotPasswordPopUpBase : ReactiveResultPopUpPage<SendForgotPasswordPopUpViewModel, (bool confirmed, UserCountry country, string email)?>
    {
        public SendForgotPasswordPopUpBase()
        {

        }
    }
}
