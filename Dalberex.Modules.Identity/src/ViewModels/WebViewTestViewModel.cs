/*
 * A page view model with no properties or commands of its own; it only builds on the reactive page
 * base.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels
{
    public class WebViewTestViewModel : ReactivePageViewModel
    {
        public WebViewTestViewModel(INavigationService navigationService, 
                                        ICultureManager cultureManager) 
            : base(navigationService, cultureManager)
        {
            // Passes the base's NoCommandsIsExecuting stream to the busy-state setup, as the
            // contact page does.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }
    }
}
