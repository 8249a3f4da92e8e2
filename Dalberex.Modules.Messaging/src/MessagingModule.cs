/*
 * Registers the messaging module: the inbox page with its view model for Prism navigation, and one
 * shared ApplicationStateViewModel in Splat's locator.
 */
using Core.FE.XAM.Modules;
using Dalberex.Modules.Messaging.ViewModels;
using Dalberex.Modules.Messaging.Views;
using Prism.Ioc;
using Splat;

namespace Dalberex.Modules.Messaging
{
    public sealed class MessagingModule : BaseModule
    {
        public static string ModuleName { get; set; } = "Messaging";

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<InboxPage, InboxPageViewModel>();

            // Built with no arguments, so every feature reports as not visible.
            Locator.CurrentMutable.RegisterConstant<IApplicationStateViewModel>(new ApplicationStateViewModel());
        }
    }
}
