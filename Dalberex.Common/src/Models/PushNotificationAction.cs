/*
 * Describes the response to a push notification: an optional alert with a confirm label, and a
 * navigation route with parameters.
 */
using Prism.Navigation;

namespace Dalberex.Common.Models
{
    public sealed class PushNotificationAction
    {
        public bool HasAlert { get; set; }

        public string? AlertConfirmButtonName { get; set; }

        public string? Route { get; set; }

        public NavigationParameters? NavigationParameter { get; set; }
    }
}
