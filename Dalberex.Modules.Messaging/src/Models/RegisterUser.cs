/*
 * Request body linking a user and device to a push token.
 */
namespace Dalberex.Modules.Messaging.Models
{
    public sealed class RegisterUser
    {
        public string UserId { get; set; }

        public string DeviceId { get; set; }

        public string PushNotificationToken { get; set; }
    }
}
