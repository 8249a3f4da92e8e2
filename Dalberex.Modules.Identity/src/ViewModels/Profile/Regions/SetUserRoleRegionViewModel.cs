/*
 * Region view model for choosing a user role. A SetUserRoleParameters object arrives through
 * region navigation, and the chosen UserRole is written into that same object. Any holder of the
 * same reference can then read the role.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Modules.Identity.Models;
using Microsoft.AppCenter.Crashes;
using Prism.Regions.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.ViewModels.Profile.Regions
{
    public partial class SetUserRoleRegionViewModel : ReactiveRegionViewModel
    {
        #region Services

        private readonly IExceptionHandler _exceptionHandler;

        #endregion

        #region Bindables

        [Reactive] public SetUserRoleParameters UserRoleParameters { get; set; }

        #endregion

        #region Commands

        public ReactiveCommand<UserRole, Unit> ChooseRoleCommand { get; }

        #endregion

        /// <summary>
        /// Changes a property on the parameters object in place rather than replacing
        /// UserRoleParameters, so no change notification is raised for UserRoleParameters itself.
        /// </summary>
        private void ExecuteChooseRoleCommand(UserRole userRole)
        {

            UserRoleParameters.UserRole = userRole;
        }



        public override void OnNavigatedTo(INavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            //Fetch the parameters from navigationContext and store them in properties
            if (navigationContext.Parameters.TryGetValue("SetUserRoleParameters", out SetUserRoleParameters userRoleParameters))
            {
                UserRoleParameters = userRoleParameters;
            }
        }

        /// <summary>
        /// Returns false only when the same parameters are passed again, so the existing view is
        /// reused only in that case; missing or different parameters give true.
        /// </summary>
        public override bool IsNavigationTarget(INavigationContext navigationContext)
        {
            //determine if the View can be reused based on some key in NavigationParameters
            return
                !navigationContext.Parameters.TryGetValue("SetUserRoleParameters", out SetUserRoleParameters userRoleParameters) ||
                UserRoleParameters != userRoleParameters;
        }

    }
}
