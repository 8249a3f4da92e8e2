/*
 * Logs the owner out after a confirmation dialog. While a loading indicator shows, it unregisters
 * push notifications, logs out through user settings and ends the session. It then clears the App
 * Center user id, logs out of Intercom, Facebook and Firebase tracking, deletes everything held in
 * StateManager and returns to the landing page.
 */
using System.Threading.Tasks;
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Resources;
using Microsoft.AppCenter;
using Prism.Mvvm;
using AppResource = Dalberex.Resources.AppResource;

namespace Dalberex.ViewModels.SideMenu.Commands.More
{
    internal sealed class LogoutCommandHandler : BaseCommandHandler<MorePageViewModel>
    {
        public LogoutCommandHandler(MorePageViewModel context) : base(DalberexModule.ModuleName, "LogoutCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            bool confirmed = await Context.PageDialogService.DisplayAlertAsync(null, AppResource.logoutApp, AppResource.logout, AppResource.cancel);
            
            // Declining the dialog leaves the session and all state untouched.
            if (confirmed)
            {
                this.Context.ShowLoading();
                await Context.PushNotificationManager.UnregisterForPush();
                await Context.UserSettingsManager.Logout();
                Context.SessionManager.EndSession();
                AppCenter.SetUserId(null);
                Context.IntercomService.Logout();
                Context.FacebookTracker.Logout();
                Context.FirebaseTracker.Logout();
                StateManager.Instance.DeleteAll();
                // Absolute navigation replaces the stack, so signed-in pages are not left behind
                // it.
                await this.NavigationService.NavigateAsync("/NavigationPage/Dalberex_LandingPage");
                this.Context.HideLoading();
            }
        }
    }
}
