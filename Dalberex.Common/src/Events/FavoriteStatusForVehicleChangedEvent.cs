/*
 * Prism event whose FavoriteVehicleStatus payload carries a vehicle code and its new favorite
 * flag.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Events.Models;
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class FavoriteStatusForVehicleChangedEvent : PubSubEvent<FavoriteVehicleStatus> { }
}
