/*
 * Three async callbacks for push notifications (received, tapped and deleted), each given the raw
 * payload as a string-to-object dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Common.Handlers.Abstractions.Interfaces
{
    public interface IMessagingHandler
    {
        Task HandleReceivedNotification(IDictionary<string, object> pushData);

        Task HandleTappedNotification(IDictionary<string, object> pushData);

        Task HandleDeletedNotification(IDictionary<string, object> pushData);
    }
}
