/*
 * Implements IExceptionHandler by finding the page the user is looking at, taking navigation and
 * dialog services from it, and delegating to ExceptionsHandler.Handle. Each service comes first
 * from the page's binding context when it implements the matching holder interface. Otherwise the
 * navigation service comes from Prism's attached property on the page, and the dialog service from
 * the container. Either can end up null, and ExceptionsHandler copes with that.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public sealed class ExceptionHandler : IExceptionHandler
    {
        public void Handle(Exception exception)
        {
            Page page = CurrentPage(Application.Current?.MainPage);
            object context = page?.BindingContext;
            INavigationService navigationService = (context as INavigationServiceHolder)?.NavigationService ?? NavigationServiceOf(page);
            IPageDialogService pageDialogService = (context as IPageDialogServiceHolder)?.PageDialogService ?? ExceptionsHandler.TryResolve<IPageDialogService>();
            ExceptionsHandler.Handle(exception, navigationService, pageDialogService);
        }

        public Task HandleExceptionAsync(string source)
        {
            // The string becomes the message of a plain Exception, which ExceptionsHandler shows
            // as the generic later-error text. The returned task is already complete before any
            // alert appears.
            Handle(new Exception(source));
            return Task.CompletedTask;
        }

        private static INavigationService NavigationServiceOf(Page page)
        {
            try
            {
                // Failures are swallowed and give null, so looking up the service can never
                // replace the exception being reported.
                return page == null ? null : Prism.Navigation.Xaml.Navigation.GetNavigationService(page);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Descends from the main page to the visible page: the top modal first, then a flyout's
        /// detail, a navigation page's current page or a tabbed page's selected page, until no rule
        /// applies. For example, Flyout leads to a Detail NavigationPage, then to its CurrentPage
        /// TabbedPage, then to the selected tab. The guards against a page being its own modal or
        /// current page stop the loop from repeating on the same page.
        /// </summary>
        internal static Page CurrentPage(Page page)
        {
            while (page != null)
            {
                Page modal = page.Navigation?.ModalStack.LastOrDefault();
                if (modal != null && modal != page)
                {
                    page = modal;
                    continue;
                }

                switch (page)
                {
                    case FlyoutPage flyout when flyout.Detail != null:
                        page = flyout.Detail;
                        continue;
                    case NavigationPage navigation when navigation.CurrentPage != null && navigation.CurrentPage != page:
                        page = navigation.CurrentPage;
                        continue;
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        page = tabbed.CurrentPage;
                        continue;
                }

                return page;
            }

            return null;
        }
    }
}
