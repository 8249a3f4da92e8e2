/*
 * A Prism event whose payload is a car's updated Address.
 */
using Dalberex.Common.Models.Address;
using Prism.Events;

namespace Dalberex.Modules.Vehicle.Events
{
    internal sealed class CarLocationUpdatedEvent : PubSubEvent<Address>
    {
    }
}
