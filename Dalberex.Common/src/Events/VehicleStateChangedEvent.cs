/*
 * Payloadless Prism pub-sub event; subscribers learn only that a vehicle's state changed.
 */
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class VehicleStateChangedEvent : PubSubEvent { }
}
