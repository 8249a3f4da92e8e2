/*
 * Checks how push payloads become push notification objects, how a notification's content type
 * picks its card kind, and which backend paths the messaging service calls. The service test runs
 * against ScriptedDataService, which records each verb, path and body sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Models.Notifications;
using Dalberex.Modules.Messaging.Models.Observables;
using Dalberex.Modules.Messaging.Services.Messaging;
using Xunit;
using MessageStatusEnum = Dalberex.Modules.Messaging.Enums.MessageStatus;

namespace Dalberex.Tests.Messaging
{
    public class MessagingTests
    {
        private static IPushNotificationFactory CreateFactory() => new PushNotificationFactory();

        [Fact]
        public void PushPayloadFromTheHubIsRead()
        {
            // Every value arrives as a string; alert is the text "true", and extra_params is a
            // JSON object in text form that the factory parses into a dictionary.
            var push = CreateFactory().Create(new Dictionary<string, object>
            {
                { "code", "M1" },
                { "type", "BR-PND-EXP-D" },
                { "title", "Booking" },
                { "body", "Pending" },
                { "alert", "true" },
                { "extra_params", "{\"booking_code\":\"B7\"}" }
            });

            Assert.Equal("M1", push.Code);
            Assert.Equal("BR-PND-EXP-D", push.Type);
            Assert.Equal("Booking", push.Title);
            Assert.Equal("Pending", push.Body);
            Assert.True(push.Alert);
            Assert.Equal("B7", push.ExtraParams["booking_code"]);
        }

        [Fact]
        public void AlertIsOnUnlessThePayloadSaysOtherwise()
        {
            var factory = CreateFactory();

            // Alert defaults to on when the key is absent, the string "false" turns it off, and a
            // boolean true is accepted as well as text.
            Assert.True(factory.Create(new Dictionary<string, object>()).Alert);
            Assert.False(factory.Create(new Dictionary<string, object> { { "alert", "false" } }).Alert);
            Assert.True(factory.Create(new Dictionary<string, object> { { "alert", true } }).Alert);
        }

        [Fact]
        public void MissingOrNullExtraParamsGiveAnEmptyDictionary()
        {
            var factory = CreateFactory();

            Assert.Empty(factory.Create(new Dictionary<string, object>()).ExtraParams);
            // The JSON text "null" is treated like a missing key.
            Assert.Empty(factory.Create(new Dictionary<string, object> { { "extra_params", "null" } }).ExtraParams);
        }

        [Theory]
        [InlineData(nameof(ServiceFinished), true, false)]
        [InlineData(nameof(PaymentFailed), true, false)]
        [InlineData(nameof(Intro), false, true)]
        [InlineData(nameof(FirstAproveContent), false, true)]
        [InlineData(null, false, false)]
        public void ContentTypeDecidesTheCardKind(string contentType, bool isVehicle, bool isLocation)
        {
            var myNotification = new MyNotification(new Notification { Code = "M1", ContentType = contentType });

            Assert.Equal(isVehicle, myNotification.IsVehicle());
            Assert.Equal(isLocation, myNotification.IsLocation());
            // The built Content's runtime type name must equal the content type string.
            Assert.Equal(contentType, myNotification.Content?.GetType().Name);
        }

        [Fact]
        public async Task ServiceSendsItsRequestsToTheMessagingService()
        {
            var dataService = new ScriptedDataService();
            var service = new MessagingService(dataService);

            await service.GetNotifications(NotificationCriteria.CreateNotificationCriteria(40, 20, "M9"));
            await service.UpdateMessageStatus(new List<MessageStatus> { new MessageStatus { MessageCode = "M1", Status = MessageStatusEnum.Delivered } });
            await service.RegisterForPush(new RegisterUser { DeviceId = "D1", PushNotificationToken = "T1" });

            // Order matches the calls above; each entry is the verb plus the service/action path.
            Assert.Equal(new[] { "GET messaging/notifications", "POST messaging/update_message_status", "POST messaging/register_for_push" }, dataService.Calls);
            var criteria = Assert.IsType<NotificationCriteria>(dataService.Bodies[0]);
            // The criteria object reaches the data service as the request's parameters, with
            // CreateNotificationCriteria's arguments taken in the order offset, page size, last
            // code.
            Assert.Equal((40, 20, "M9"), (criteria.Offset, criteria.PageSize, criteria.LastLoadedMessageCode));
        }
    }
}
