/*
 * Adds the messaging service and push-notification factory to a Prism container as singletons, so
 * each resolves to one shared instance.
 */
using Dalberex.Common.Settings;
using Dalberex.Modules.Messaging.Services.Messaging;
using Prism.Ioc;

namespace Dalberex.Modules.Messaging.Extensions
{
    public static class ContainerRegistryExtensions
    {
        public static void RegisterNonBackgroundMessagingServices(this IContainerRegistry containerRegistry)
        {
            // When the messaging mock is enabled, this method registers neither service.
            if (!Settings.Messaging.EnableMock)
            {
                containerRegistry.RegisterSingleton<IMessagingService, MessagingService>();
                containerRegistry.RegisterSingleton<IPushNotificationFactory, PushNotificationFactory>();
            }
        }
    }
}
