/*
 * Wraps a Notification as an observable list item. The constructor copies every field once, and
 * only Status can change afterwards; the Reactive attribute makes it raise change notifications.
 * ContentType picks a marker instance by exact class name, so a null or unknown name leaves
 * Content null and makes both IsVehicle and IsLocation return false.
 */
using System.Collections.Generic;
using Dalberex.Modules.Messaging.Models.Notifications;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Messaging.Models.Observables
{
    public sealed class MyNotification : ReactiveObject
    {
        /// <summary>
        /// The notification is dereferenced at once, so it must not be null.
        /// </summary>
        public MyNotification(Notification notification)
        {
            Code = notification.Code;
            Type = notification.Type;
            Title = notification.Title;
            Body = notification.Body;
            ExtraParams = notification.ExtraParams;
            Status = notification.Status;
            // Example: "PaymentFailed" yields a PaymentFailed instance, so IsVehicle is true;
            // "paymentfailed" matches nothing, because the switch compares strings by case.
            Content = notification.ContentType switch
            {
                nameof(ServiceFinished) => new ServiceFinished(),
                nameof(PaymentActionRequired) => new PaymentActionRequired(),
                nameof(PaymentFailed) => new PaymentFailed(),
                nameof(RepeatAprovementContent) => new RepeatAprovementContent(),
                nameof(FirstAproveContent) => new FirstAproveContent(),
                nameof(Intro) => new Intro(),
                _ => null
            };
        }

        public string Code { get; }

        public string Type { get; }

        public string Title { get; }

        public string Body { get; }

        public Dictionary<string, object> ExtraParams { get; }

        public object Content { get; }

        [Reactive] public Enums.MessageStatus Status { get; set; }

        public bool IsVehicle() => Content is VehicleNotificationContent;

        public bool IsLocation() => Content is LocationNotificationContent;
    }
}
