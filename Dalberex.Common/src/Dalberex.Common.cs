/*
 * Registers four popup and dialog pages with the Prism container for navigation, each under its
 * own class name as key.
 */
namespace Dalberex.Common
{
    using Prism.Ioc;
    using Core.FE.XAM.Modules;
    using Dalberex.Common;
    using Dalberex.Common.PopupPages;
    using Dalberex.Common.Views;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public sealed class CommonModule : BaseModule
    {
        /// <summary>
        /// Left empty because this module needs no work after registration.
        /// </summary>
        public override void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
        {
        }

        public override void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
        {
            // Keys come from nameof, so renaming a page class also changes its navigation key.
            // Only ConfirmationPopup is paired with an explicit view model.
            containerRegistry.RegisterForNavigation<ConfirmationPopup, ViewModels.ConfirmationPopupViewModel>(nameof(ConfirmationPopup));
            containerRegistry.RegisterForNavigation<CloseablePopup>(nameof(CloseablePopup));
            containerRegistry.RegisterForNavigation<AlertPopup>(nameof(AlertPopup));
            containerRegistry.RegisterForNavigation<DialogBox>(nameof(DialogBox));
        }
    }
}
