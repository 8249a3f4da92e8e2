/*
 * Moves the signed-in account to the driver side once the user confirms. Freshly loaded settings
 * decide the route. A user without the driver role has it requested from the identity service and
 * is sent back to login. A user who already holds the role has their active role set on the
 * profile and goes to the driver home page.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Dalberex.Common.Enums;
using EnumsNET;
using Prism.Mvvm;

namespace Dalberex.ViewModels.SideMenu.Commands.More
{
    internal sealed class SwitchToDriverCommandHandler : BaseCommandHandler<MorePageViewModel>
    {
        public SwitchToDriverCommandHandler(MorePageViewModel context) : base(DalberexModule.ModuleName, "SwitchToDriverCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            bool confirmed = await Context.PageDialogService.DisplayAlertAsync(null, Resources.AppResource.SwitchToDriverAccount, Resources.AppResource.ok, Resources.AppResource.cancel);
            
            if (confirmed)
            {
                Context.ShowLoading();
                var user = await Context.UserSettingsManager.GetSettings();

                // UserRoles is the set of roles the account holds, separate from the single active
                // UserRole set below.
                if (!user.UserRoles.Contains(UserRole.Driver))
                {
                    // EnumsNET's Description format sends the Description attribute text of
                    // UserRole.Driver instead of the member name.
                    await Context.IdentityService.SwitchRole(EnumsNET.Enums.AsString(UserRole.Driver, EnumFormat.Description));
                    await NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
                }
                else
                {
                    user.UserRole = UserRole.Driver;
                    await Context.UserSettingsManager.UpdateProfile(user);
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                }
                Context.HideLoading();
            }
        }
    }
}
