/*
 * Payloadless Prism pub-sub event; subscribers receive only the notice that a booking was
 * confirmed.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class BookingConfirmedEvent : PubSubEvent { }
}
