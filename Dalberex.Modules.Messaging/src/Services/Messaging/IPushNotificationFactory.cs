/*
 * Builds a PushNotification from the key-value data of a push message.
 */
using System.Collections.Generic;
using Dalberex.Modules.Messaging.Models;

namespace Dalberex.Modules.Messaging.Services.Messaging
{
    public interface IPushNotificationFactory
    {
        PushNotification Create(IDictionary<string, object> pushData);
    }
}
