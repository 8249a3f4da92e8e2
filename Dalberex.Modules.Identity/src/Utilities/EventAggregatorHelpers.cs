/*
 * Unsubscribes a Prism event subscription by its token, disposes the token and nulls the caller's
 * variable through the ref parameter, so a second call with the same variable returns early and
 * does nothing.
 */
using Prism.Events;

namespace Dalberex.Modules.Identity.Utilities
{
    public static class EventAggregatorHelpers
    {
        public static void Unsubscribe<T>(this IEventAggregator eventAggregator, ref SubscriptionToken subscriptionToken)
            where T : EventBase, new()
        {
            if (subscriptionToken == null)
                return;

            eventAggregator.GetEvent<T>().Unsubscribe(subscriptionToken);
            subscriptionToken.Dispose();
            subscriptionToken = null;
        }
    }
}
