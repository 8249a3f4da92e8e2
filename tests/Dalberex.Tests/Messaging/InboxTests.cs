/*
 * Drives the inbox view model through its refresh, load-more and selection commands against
 * in-memory fakes, then checks what it sent to the messaging service and handler and what it
 * shows. Each test sets the fake service's Page before executing a command, because every fetch
 * returns that one list whatever criteria are passed. The fakes record the criteria, status
 * updates and tapped payloads, so the assertions can read them after the awaited command finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Services.Messaging;
using Dalberex.Modules.Messaging.ViewModels;
using Xunit;
using MessageStatusEnum = Dalberex.Modules.Messaging.Enums.MessageStatus;

namespace Dalberex.Tests.Messaging
{
    public class InboxTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so these fakes and their
        /// recordings start empty every time.
        /// </summary>
        private readonly FakeMessagingService _messagingService = new FakeMessagingService();
        private readonly FakeMessagingHandler _messagingHandler = new FakeMessagingHandler();

        private InboxPageViewModel CreateViewModel() =>
            new InboxPageViewModel(null, null, new FakeExceptionHandler(), null, _messagingService, _messagingHandler);

        [Fact]
        public async Task RefreshReportsOnlyUnseenMessagesAsDelivered()
        {
            // Only the Received message is expected to be reported; the Read and Delivered ones
            // must not be sent again.
            _messagingService.Page = new List<Notification>
            {
                new Notification { Code = "M1", Status = MessageStatusEnum.Received },
                new Notification { Code = "M2", Status = MessageStatusEnum.Read },
                new Notification { Code = "M3", Status = MessageStatusEnum.Delivered }
            };
            var viewModel = CreateViewModel();

            await viewModel.RefreshNotificationsCommand.Execute();

            // Exactly one UpdateMessageStatus call holding exactly one entry, M1 moved to
            // Delivered.
            var update = Assert.Single(_messagingService.StatusUpdates);
            var status = Assert.Single(update);
            Assert.Equal(("M1", MessageStatusEnum.Delivered), (status.MessageCode, status.Status));
            // All three stay in the list whatever their status; the codes are sorted so the check
            // does not depend on display order.
            Assert.Equal(new[] { "M1", "M2", "M3" }, viewModel.Notifications.Select(n => n.Code).OrderBy(c => c));
            Assert.True(viewModel.HasNotifications);
        }

        [Fact]
        public async Task TappingAMessageHandsItToTheMessagingHandlerAndMarksItRead()
        {
            _messagingService.Page = new List<Notification>
            {
                new Notification { Code = "M1", Type = "BR-PND-EXP-D", Title = "T", Body = "B", ExtraParams = new Dictionary<string, object> { { "booking_code", "B7" } } }
            };
            var viewModel = CreateViewModel();
            await viewModel.RefreshNotificationsCommand.Execute();

            await viewModel.NotificationSelectedCommand.Execute(viewModel.Notifications.Single());

            // The handler receives a raw dictionary, so the test runs it back through
            // PushNotificationFactory to check that it carries the message's fields, alert off,
            // and the extra params.
            var push = new PushNotificationFactory().Create(Assert.Single(_messagingHandler.Tapped));
            Assert.Equal(("M1", "BR-PND-EXP-D", "T", "B", false), (push.Code, push.Type, push.Title, push.Body, push.Alert));
            Assert.Equal("B7", push.ExtraParams["booking_code"]);
            // Selecting also flips the local item to Read.
            Assert.Equal(MessageStatusEnum.Read, viewModel.Notifications.Single().Status);
        }

        [Fact]
        public async Task LoadMoreStopsAfterAShortPage()
        {
            // A full page of PageSize items with codes A0 up to A(PageSize-1), which keeps
            // IsThereMoreNotifications true.
            _messagingService.Page = Enumerable.Range(0, InboxPageViewModel.PageSize).Select(i => new Notification { Code = "A" + i, Status = MessageStatusEnum.Read }).ToList();
            var viewModel = CreateViewModel();

            await viewModel.LoadMoreNotificationsCommand.Execute();
            Assert.True(viewModel.IsThereMoreNotifications);

            // One item, fewer than PageSize, marks the end of the list.
            _messagingService.Page = new List<Notification> { new Notification { Code = "B0", Status = MessageStatusEnum.Read } };
            await viewModel.LoadMoreNotificationsCommand.Execute();

            Assert.False(viewModel.IsThereMoreNotifications);
            // The second request asks from offset PageSize, after the last code loaded so far; A19
            // is that last code only when PageSize is 20.
            Assert.Equal((InboxPageViewModel.PageSize, "A19"), (_messagingService.Criteria.Last().Offset, _messagingService.Criteria.Last().LastLoadedMessageCode));
            Assert.Equal(InboxPageViewModel.PageSize + 1, viewModel.Notifications.Count);
        }

        [Fact]
        public async Task AFullRefreshAllowsLoadMoreAgainFromItsLastMessage()
        {
            // Turns codes into notifications that are all Read, which the first test shows are not
            // reported as delivered.
            List<Notification> Page(IEnumerable<string> codes) => codes.Select(code => new Notification { Code = code, Status = MessageStatusEnum.Read }).ToList();
            var first = Enumerable.Range(0, InboxPageViewModel.PageSize).Select(i => "A" + i).ToList();
            _messagingService.Page = Page(first);
            var viewModel = CreateViewModel();
            await viewModel.RefreshNotificationsCommand.Execute();
            _messagingService.Page = Page(new[] { "B0" });
            // B0 alone is a short page, so load-more is switched off here.
            await viewModel.LoadMoreNotificationsCommand.Execute();

            // A refreshed full page: a new message N followed by A0 to A18, PageSize items in all,
            // which should switch load-more back on.
            _messagingService.Page = Page(new[] { "N" }.Concat(first.Take(InboxPageViewModel.PageSize - 1)));
            await viewModel.RefreshNotificationsCommand.Execute();
            Assert.True(viewModel.IsThereMoreNotifications);

            await viewModel.LoadMoreNotificationsCommand.Execute();
            // The next request continues from the refreshed page's last code, A18, not from B0
            // loaded earlier.
            Assert.Equal("A18", _messagingService.Criteria.Last().LastLoadedMessageCode);
        }

        /// <summary>
        /// Returns the current Page for any criteria and keeps every request and every status list
        /// in call order.
        /// </summary>
        private sealed class FakeMessagingService : IMessagingService
        {
            public List<Notification> Page { get; set; } = new List<Notification>();

            public List<NotificationCriteria> Criteria { get; } = new List<NotificationCriteria>();

            public List<List<MessageStatus>> StatusUpdates { get; } = new List<List<MessageStatus>>();

            public Task<BaseResponse<List<Notification>>> GetNotifications(NotificationCriteria notificationCriteria)
            {
                Criteria.Add(notificationCriteria);
                return Task.FromResult(new BaseResponse<List<Notification>> { Data = Page });
            }

            public Task UpdateMessageStatus(List<MessageStatus> messageStatuses)
            {
                StatusUpdates.Add(messageStatuses);
                return Task.CompletedTask;
            }

            public Task RegisterForPush(RegisterUser registerUser) => Task.CompletedTask;
        }

        /// <summary>
        /// Records only tapped payloads; received and deleted ones are accepted and dropped.
        /// </summary>
        private sealed class FakeMessagingHandler : IMessagingHandler
        {
            public List<IDictionary<string, object>> Tapped { get; } = new List<IDictionary<string, object>>();

            public Task HandleReceivedNotification(IDictionary<string, object> pushData) => Task.CompletedTask;

            public Task HandleTappedNotification(IDictionary<string, object> pushData)
            {
                Tapped.Add(pushData);
                return Task.CompletedTask;
            }

            public Task HandleDeletedNotification(IDictionary<string, object> pushData) => Task.CompletedTask;
        }

        /// <summary>
        /// Anything passed to Handle is rethrown, so a failure reported by the view model fails the
        /// test instead of being swallowed.
        /// </summary>
        private sealed class FakeExceptionHandler : IExceptionHandler
        {
            public void Handle(Exception exception) => throw exception;

            public Task HandleExceptionAsync(string source) => Task.CompletedTask;
        }
    }
}
