/*
 * Empty marker classes that sort notification content into vehicle and location groups.
 * MyNotification picks one by content type name, and then tests the base class to decide which
 * group applies.
 */
namespace Dalberex.Modules.Messaging.Models.Notifications
{
    public abstract class VehicleNotificationContent
    {
    }

    public abstract class LocationNotificationContent
    {
    }

    public sealed class ServiceFinished : VehicleNotificationContent
    {
    }

    public sealed class PaymentActionRequired : VehicleNotificationContent
    {
    }

    public sealed class PaymentFailed : VehicleNotificationContent
    {
    }

    public sealed class RepeatAprovementContent : LocationNotificationContent
    {
    }

    public sealed class FirstAproveContent : LocationNotificationContent
    {
    }

    public sealed class Intro : LocationNotificationContent
    {
    }
}
