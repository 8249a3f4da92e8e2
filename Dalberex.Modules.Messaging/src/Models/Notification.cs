/*
 * Notification as fetched from the messaging service; ContentType holds a class name that
 * MyNotification maps to a content marker.
 */
using System.Collections.Generic;

namespace Dalberex.Modules.Messaging.Models
{
    public class Notification
    {
        public string Code { get; set; }

        public string Type { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public string ContentType { get; set; }

        public Dictionary<string, object> ExtraParams { get; set; }

        public Enums.MessageStatus Status { get; set; }
    }
}
