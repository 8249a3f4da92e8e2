/*
 * Pairs a message code with a status for status update requests.
 */
namespace Dalberex.Modules.Messaging.Models
{
    public class MessageStatus
    {
        public string MessageCode { get; set; }

        public Enums.MessageStatus Status { get; set; }
    }
}
