/*
 * Implements the messaging contract on the shared data service under the service name "messaging".
 * Notifications are fetched with a GET to "notifications", with the criteria as parameters and
 * DataSource.Network as the source. Status updates and push registration are POSTs to their own
 * endpoints. Their responses are typed as object, and callers only get back a Task to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Models;

namespace Dalberex.Modules.Messaging.Services.Messaging
{
    public sealed class MessagingService : BaseService, IMessagingService
    {
        public MessagingService(IDataService dataService) : base(dataService, "messaging")
        {
        }

        #region -- IMessagingService Implementation --

        /// <summary>
        /// The criteria object carries the offset, page size and last loaded code for paging.
        /// </summary>
        public Task<BaseResponse<List<Notification>>> GetNotifications(NotificationCriteria notificationCriteria) =>
            DataService.Get<List<Notification>>(BaseServiceName, "notifications", notificationCriteria, null, false, DataSource.Network);

        public Task UpdateMessageStatus(List<MessageStatus> messageStatuses) =>
            DataService.Post<object>(BaseServiceName, "update_message_status", messageStatuses);

        public Task RegisterForPush(RegisterUser registerUser) =>
            DataService.Post<object>(BaseServiceName, "register_for_push", registerUser);

        #endregion
    }
}
