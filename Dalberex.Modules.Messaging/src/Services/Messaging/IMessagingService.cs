/*
 * Contract for the messaging backend: fetch a page of notifications, report message status
 * changes, and register a device for push.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Modules.Messaging.Models;

namespace Dalberex.Modules.Messaging.Services.Messaging
{
    /// <summary>
    /// Implemented by MessagingService over the shared data service.
    /// </summary>
    public interface IMessagingService
    {
        Task<BaseResponse<List<Notification>>> GetNotifications(NotificationCriteria notificationCriteria);

        Task UpdateMessageStatus(List<MessageStatus> messageStatuses);

        Task RegisterForPush(RegisterUser registerUser);
    }
}
