/*
 * Payloadless Prism pub-sub event; unlike most siblings here, it is not sealed.
 */
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public class PendingRequestForDriverAcceptedEvent : PubSubEvent { }
}
