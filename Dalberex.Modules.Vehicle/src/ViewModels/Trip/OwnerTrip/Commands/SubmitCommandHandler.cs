/*
 * Submits the trip help form for the help page view model. DoHandle reads the user's role from the
 * settings manager and stops early for Both and Admin. Otherwise it stores the role on the page,
 * shows a thank-you alert and resets navigation to that role's home page. DoValidate delegates to
 * the form body's own Validate.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Common.Enums;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    internal class SubmitCommandHandler : BaseCommandHandler<TripHelpPageViewModel>
    {
        public SubmitCommandHandler(TripHelpPageViewModel context)
            : base(nameof(Vehicle), nameof(SubmitCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            var userSettings = await Context.UserSettingsManager.GetSettings();
            // For CarOwnerAndDriver and Admin the method hides the loading indicator and returns
            // here, so no alert or navigation follows.
            switch (userSettings.UserRole)
            {
                case UserRole.Both:
                case UserRole.Admin:
                    Context.HideLoading();
                    return;
                default:
                    // The role is kept on the page as an int, so the switch below casts the enum
                    // values to int to compare.
                    Context.UserRole = (int)userSettings.UserRole;
                    break;
            }

            await PageDialogService.DisplayAlertAsync(
                AppResource.thankYouForReachingOut,
                AppResource.ourTeamWillReviewYourComment,
                Core.FE.XAM.Resources.AppResource.ok);

            // UserRole was just set in the default branch, so it is non-null here; roles other
            // than CarOwner and Driver match no case and stay on the current page after the alert.
            if (Context.UserRole != null)
            {
                switch ((int) Context.UserRole)
                {
                    case ((int) UserRole.CarOwner):
                        // The leading slash makes this an absolute Prism navigation, which
                        // replaces the navigation stack, so Back does not return to the help page.
                        await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                        break;
                    case (int) UserRole.Driver:
                        await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                        break;
                }
            }

            Context.HideLoading();
        }

        /// <summary>
        /// Validation rules live on the Body object, so changing what the form accepts means
        /// changing Body, not this handler.
        /// </summary>
        protected override bool DoValidate() => Context.Body.Validate();
    }
}
