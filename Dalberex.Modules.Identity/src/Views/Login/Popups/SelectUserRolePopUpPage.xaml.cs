/*
 * Fixes a popup page's view model type and nullable UserRole result type, adding no behaviour.
 */
using Dalberex.Common.Enums;
using Dalberex.Modules.Identity.ViewModels.Login;
using Core.FE.XAM.Pages.Reactive;
using ReactiveUI.XamForms;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    /// <summary>
    /// Empty body: everything comes from ReactiveResultPopUpPage with these two type arguments.
    /// </summary>
    public class SelectUserRolePopUpBase : ReactiveResultPopUpPage<SelectUserRolePopUpViewModel, UserRole?>
    {
    }
}
