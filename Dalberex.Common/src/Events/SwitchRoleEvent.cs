/*
 * Prism event carrying a UserRole payload, the role subscribers should switch to.
 */
using Dalberex.Common.Enums;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public class SwitchRoleEvent : PubSubEvent<UserRole> { }
}
