/*
 * Push payload built by the push notification factory; Alert is true unless the payload carries an
 * alert value other than "true".
 */
using System.Collections.Generic;

namespace Dalberex.Modules.Messaging.Models
{
    public sealed class PushNotification
    {
        public string Code { get; set; }

        public string Type { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public bool Alert { get; set; }

        public Dictionary<string, object> ExtraParams { get; set; }
    }
}
