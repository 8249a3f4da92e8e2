/*
 * Base view models for Prism pages and regions. PageViewModel stores the incoming navigation
 * parameters and sends each arrival either to OnNavigationFromPush or to OnNavigation. Any failure
 * is handed to ExceptionsHandler after one loading count is released. Loading is
 * reference-counted, so nested ShowLoading and HideLoading pairs keep IsBusy true until the last
 * one is hidden.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Prism.Mvvm;
using Prism.Navigation;
using INavigationContext = Prism.Regions.Navigation.INavigationContext;
using IRegionNavigationAware = Prism.Regions.Navigation.INavigationAware;
using Prism.Services;

namespace Core.FE.XAM.ViewModels.Prism
{
    public abstract class PageViewModel : BindableBase, IInitialize, INavigationAware, IDestructible,
        INavigationServiceHolder, IPageDialogServiceHolder, ILoadingIndicatorHolder
    {
        private string _title;
        private bool _isBusy;
        private int _loadingCount;

        protected PageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
        }

        public INavigationService NavigationService { get; }

        public IPageDialogService PageDialogService { get; }

        public INavigationParameters NavParams { get; set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public abstract Task OnNavigation(INavigationParameters parameters, NavigationMode mode);

        public virtual Task OnNavigationFromPush(INavigationParameters parameters) => OnNavigation(parameters, NavigationMode.New);

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Runs as async void, so exceptions are caught here because they cannot reach any caller.
        /// </summary>
        public virtual async void OnNavigatedTo(INavigationParameters parameters)
        {
            NavParams = parameters;
            try
            {
                // Missing parameters count as a new navigation.
                NavigationMode mode = parameters?.GetNavigationMode() ?? NavigationMode.New;
                // A new navigation carrying a true NavigationFromPush flag goes to
                // OnNavigationFromPush, which by default forwards to OnNavigation with mode New.
                if (mode == NavigationMode.New && parameters?.TryGetValue("NavigationFromPush", out bool fromPush) == true && fromPush)
                {
                    await OnNavigationFromPush(parameters);
                }
                else
                {
                    await OnNavigation(parameters, mode);
                }
            }
            catch (Exception exception)
            {
                // Releases one loading count; when that brings the counter to zero or below,
                // IsBusy is cleared.
                HideLoading();
                ExceptionsHandler.Handle(exception, NavigationService, PageDialogService);
            }
        }

        public virtual void Destroy()
        {
        }

        public void ShowLoading(string message = null)
        {
            // Only the step from 0 to 1 posts an update. The main-thread callback reads the
            // counter when it runs, so a show followed quickly by a hide leaves IsBusy false.
            if (Interlocked.Increment(ref _loadingCount) == 1)
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => IsBusy = _loadingCount > 0);
            }
        }

        public void HideLoading()
        {
            // Going below zero, as with an unmatched hide, resets the counter to 0, so the next
            // show again starts from 0.
            if (Interlocked.Decrement(ref _loadingCount) <= 0)
            {
                Interlocked.Exchange(ref _loadingCount, 0);
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => IsBusy = _loadingCount > 0);
            }
        }
    }

    public abstract class RegionViewModel : BindableBase, IRegionNavigationAware
    {
        public virtual void OnNavigatedTo(INavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returning true makes Prism reuse the existing instance for every navigation to this
        /// region view.
        /// </summary>
        public virtual bool IsNavigationTarget(INavigationContext navigationContext) => true;

        public virtual void OnNavigatedFrom(INavigationContext navigationContext)
        {
        }
    }
}
