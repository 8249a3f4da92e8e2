/*
 * Reloads the bound view model's data whenever the page appears, through a tab-change message that
 * it subscribes to, sends itself, and drops when disappearing.
 */
using Dalberex.ViewModels.SideMenu;
using System;
using Core.FE.XAM.Pages;
using Core.FE.XAM.Utilities;
using Xamarin.Forms;

namespace Dalberex.Views.SideMenu
{
    public sealed partial class MorePage : TabbedContentPage
    {
        public MorePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The subscription is made before the Send below, so the page's own message triggers a
            // load. Exceptions are caught here because nothing awaits this handler.
            MessagingCenter.Subscribe<object>(this, "OnTabIndexChangedToMorePage", async (_) =>
            {
                if (!(BindingContext is MorePageViewModel viewModel))
                    return;

                try
                {
                    await viewModel.LoadData();
                }
                catch (Exception ex)
                {
                    viewModel.HideLoading();
                    ExceptionsHandler.Handle(ex, viewModel.NavigationService, viewModel.PageDialogService);
                }
            });

            base.OnAppearing();

            MessagingCenter.Send<object>(this, "OnTabIndexChangedToMorePage");
        }

        protected override void OnDisappearing()
        {
            // Stops the handler from reloading data while the page is hidden.
            MessagingCenter.Unsubscribe<object>(this, "OnTabIndexChangedToMorePage");
            base.OnDisappearing();
        }
    }
}
