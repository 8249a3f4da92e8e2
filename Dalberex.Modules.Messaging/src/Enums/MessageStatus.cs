/*
 * Message statuses carried by notifications and by status update requests.
 */
namespace Dalberex.Modules.Messaging.Enums
{
    public enum MessageStatus
    {
        Received,
        Delivered,
        Tapped,
        Read
    }
}
