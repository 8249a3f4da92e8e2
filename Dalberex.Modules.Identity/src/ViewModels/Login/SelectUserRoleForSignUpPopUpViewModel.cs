/*
 * Adds no behaviour to SelectUserRolePopUpViewModel and hands every injected service straight to
 * the base constructor, giving a separate view-model type that reuses the same role-selection
 * logic.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Prism.Navigation;
using Prism.Regions;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed class SelectUserRoleForSignUpPopUpViewModel : SelectUserRolePopUpViewModel
    {
        public SelectUserRoleForSignUpPopUpViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IRegionManager regionManager,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler
        ) : base(navigationService, cultureManager, regionManager, popUpService, exceptionHandler) {}
    }
}
