/*
 * Adds no members; only fixes the popup page's view model type and its nullable UserRole result
 * type.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Modules.Identity.ViewModels.Login;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    public class SelectUserRoleForSignUpPopUpBase : ReactiveResultPopUpPage<SelectUserRoleForSignUpPopUpViewModel, UserRole?>
    {
    }
}
