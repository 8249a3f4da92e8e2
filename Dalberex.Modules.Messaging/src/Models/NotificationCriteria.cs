/*
 * Paging criteria passed as parameters when fetching notifications; the factory sets offset, page
 * size and an optional last loaded message code, which defaults to null.
 */
namespace Dalberex.Modules.Messaging.Models
{
    public sealed class NotificationCriteria
    {
        public int Offset { get; set; }

        public int PageSize { get; set; }

        public string LastLoadedMessageCode { get; set; }

        public static NotificationCriteria CreateNotificationCriteria(int offset, int pageSize, string lastLoadedMessageCode = null)
        {
            return new NotificationCriteria
                   {
                       Offset = offset,
                       PageSize = pageSize,
                       LastLoadedMessageCode = lastLoadedMessageCode
                   };
        }
    }
}
