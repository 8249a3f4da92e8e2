/*
 * Small capability interfaces that expose Prism navigation and dialog services and a show/hide
 * loading pair, plus an empty ReactiveUI base view model.
 */
using Prism.Navigation;
using Prism.Services;

namespace Core.FE.XAM.ViewModels.Abstractions.Interfaces
{
    public interface INavigationServiceHolder
    {
        INavigationService NavigationService { get; }
    }

    public interface IPageDialogServiceHolder
    {
        IPageDialogService PageDialogService { get; }
    }

    public interface ILoadingIndicatorHolder
    {
        void ShowLoading(string message = null);

        void HideLoading();
    }
}

namespace Core.FE.XAM.ViewModels.Abstractions.Base.Reactive
{
    public class BaseReactiveViewModel : ReactiveUI.ReactiveObject
    {
    }
}
