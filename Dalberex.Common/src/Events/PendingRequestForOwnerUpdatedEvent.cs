/*
 * Payloadless Prism pub-sub event raised when an owner's pending request changes.
 */
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class PendingRequestForOwnerUpdatedEvent : PubSubEvent { }
}
