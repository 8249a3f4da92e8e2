/*
 * Shows a paged inbox of notifications for a tabbed page and lets the user open them or go to
 * sign-up and login. Fetched notifications go into a DynamicData cache keyed by Code, which is
 * turned into MyNotification wrappers and bound on the main thread to Notifications. Refresh
 * replaces the cache with the first page, and load-more appends the next page using the cache
 * count as offset and the last loaded code as a cursor. Both mark fetched messages that are
 * neither read nor delivered as Delivered on the server. A refresh runs on every navigation to the
 * page and on IsActive changes while active; guests always get an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Enums;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Models.Observables;
using Dalberex.Modules.Messaging.Services.Messaging;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using Prism;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using MessageStatus = Dalberex.Modules.Messaging.Enums.MessageStatus;
using Notification = Dalberex.Modules.Messaging.Models.Notification;

namespace Dalberex.Modules.Messaging.ViewModels
{
    public sealed class InboxPageViewModel : ReactivePageViewModel, IActiveAware, IIsGuestHolder
    {
        /// <summary>
        /// Used both as the request page size and as the threshold for deciding whether another
        /// page may exist.
        /// </summary>
        public const int PageSize = 20;

        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IMessagingService _messagingService;
        private readonly IMessagingHandler _messagingHandler;

        [Reactive] public UserRole UserRole { get; set; }

        [Reactive] public bool IsThereMoreNotifications { get; set; }

        [ObservableAsProperty] public bool IsGuest { get; }

        [ObservableAsProperty] public bool HasNotifications { get; }

        [ObservableAsProperty] public bool IsRefreshing { get; }

        [ObservableAsProperty] public bool IsLoadingMore { get; }

        /// <summary>
        /// Keyed by Code, so a fetched notification whose code is already cached replaces that
        /// entry instead of adding a second row.
        /// </summary>
        private readonly SourceCache<Notification, string> _notificationsCache;

        /// <summary>
        /// Cursor sent with load-more requests; refresh sets it to the last code of the first page,
        /// or null when that page is empty or null.
        /// </summary>
        private string _lastLoadedMessageCode;

        /// <summary>
        /// Filled only by the cache pipeline built in the constructor; callers never edit it
        /// directly.
        /// </summary>
        private readonly ReadOnlyObservableCollection<MyNotification> _notifications;
        public ReadOnlyObservableCollection<MyNotification> Notifications => _notifications;


        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; }
        public ReactiveCommand<MyNotification, Unit> NotificationSelectedCommand { get; }
        public ReactiveCommand<Unit, IEnumerable<Notification>> RefreshNotificationsCommand { get; }
        public ReactiveCommand<Unit, IEnumerable<Notification>> LoadMoreNotificationsCommand { get; }

        public InboxPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IMessagingService messagingService,
            IMessagingHandler messagingHandler)
            : base(navigationService, cultureManager)
        {
            _notificationsCache = new SourceCache<Notification, string>(notification => notification.Code);

            _userSettingsManager = userSettingsManager;
            _messagingService = messagingService;
            _messagingHandler = messagingHandler;

            var userRoleObservable = this.WhenAnyValue(vm => vm.UserRole);
            var isActiveObservable = this.WhenAnyValue(vm => vm.IsActive);
            var isThereMoreNotificationsObservable = this.WhenAnyValue(vm => vm.IsThereMoreNotifications);

            // Guest and EmailNotVerified both count as guests, and for them refresh returns an
            // empty list without calling the service.
            userRoleObservable
                .Select(userRole => userRole is UserRole.Guest or UserRole.EmailNotVerified)
                .ToPropertyEx(this, vm => vm.IsGuest)
                .DisposeWith(Disposal);

            // Transform builds a new wrapper for each added or updated cache item. ObserveOn comes
            // before Bind so the bound collection only changes on the UI thread. DisposeMany
            // disposes wrappers that implement IDisposable when they leave the cache.
            _notificationsCache.Connect()
                .Transform(notification => new MyNotification(notification))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _notifications)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // HasNotifications follows the cache count, so it becomes false once a refresh returns
            // an empty or null list.
            _notificationsCache.CountChanged
                .Select(count => count > 0)
                .ToPropertyEx(this, x => x.HasNotifications)
                .DisposeWith(Disposal);

            // WhenAnyValue emits the current IsActive at once, but the event subscription below
            // does not exist yet, so that first value does not trigger a refresh.
            isActiveObservable
                .Subscribe
                (
                    _ =>
                    {
                        IsActiveChanged?.Invoke(this, EventArgs.Empty);
                    }
                )
                .DisposeWith(Disposal);

            // Any raise of IsActiveChanged leads to RefreshIfNeeded, which only fetches while the
            // page is active.
            Observable.FromEventPattern(h => IsActiveChanged += h, h => IsActiveChanged -= h)
                .Subscribe(_ => RefreshIfNeeded())
                .DisposeWith(Disposal);

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);
            NotificationSelectedCommand = ReactiveHelpers.CreateCommandFromTask<MyNotification>(ExecuteNotificationSelectedCommand, NoCommandsIsExecuting, Exceptions);
            RefreshNotificationsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshNotificationsCommand, NoCommandsIsExecuting, Exceptions);

            RefreshNotificationsCommand
                .Subscribe(refreshedList =>
                {
                    // EditDiff removes cached items whose code is missing from the new list and
                    // adds new codes. Because equality is by code alone, entries already cached
                    // keep their existing objects and are not replaced. A null list clears the
                    // cache.
                    _notificationsCache.EditDiff(refreshedList ?? Enumerable.Empty<Notification>(),
                                                 (first, second) => first.Code == second.Code);
                    // Resets the cursor so the next load-more continues after the refreshed first
                    // page.
                    _lastLoadedMessageCode = refreshedList?.LastOrDefault()?.Code;
                })
                .DisposeWith(Disposal);

            RefreshNotificationsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsRefreshing)
                .DisposeWith(Disposal);

            var loadMoreNotificationsCanExecute =
                NoCommandsIsExecuting
                    .CombineLatest(isThereMoreNotificationsObservable)
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            LoadMoreNotificationsCommand =
                ReactiveHelpers.CreateResultCommandFromTask(ExecuteLoadMoreNotificationsCommand, loadMoreNotificationsCanExecute, Exceptions);

            LoadMoreNotificationsCommand
                .Subscribe(refreshedList =>
                {
                    // Appends the new page; a code already present overwrites its cached entry and
                    // rebuilds its wrapper.
                    _notificationsCache.AddOrUpdate(refreshedList ?? Enumerable.Empty<Notification>());
                    // An empty or null page keeps the previous cursor rather than clearing it.
                    _lastLoadedMessageCode = refreshedList?.LastOrDefault()?.Code ?? _lastLoadedMessageCode;
                })
                .DisposeWith(Disposal);

            LoadMoreNotificationsCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsLoadingMore)
                .DisposeWith(Disposal);

            // Starts true so load-more is possible before any response has been seen.
            IsThereMoreNotifications = true;

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // All five commands are registered together, and all except load-more also use
            // NoCommandsIsExecuting as their can-execute signal.
            RegisterNonParallelCommands(GoToRegistrationCommand.IsExecuting,
                                        GoToLoginCommand.IsExecuting,
                                        NotificationSelectedCommand.IsExecuting,
                                        RefreshNotificationsCommand.IsExecuting,
                                        LoadMoreNotificationsCommand.IsExecuting);
        }

        /// <summary>
        /// Deactivation also raises the event, so this check stops a fetch when the page leaves
        /// view.
        /// </summary>
        private async void RefreshIfNeeded()
        {
            if (IsActive)
            {
                await RefreshNotificationsCommand.Execute();
            }
        }

        private async Task ExecuteGoToRegistrationCommand()
        {
            await NavigationService.NavigateAsync("Identity_ContinueSignUpPage");
        }

        private async Task ExecuteGoToLoginCommand()
        {
            // Asks the login page to show a back button so the user can return here.
            var navigationParameters = new NavigationParameters
                                       {
                                           { "HasBackButton", true }
                                       };

            await NavigationService.NavigateAsync("Identity_Login", navigationParameters);
        }

        private async Task ExecuteNotificationSelectedCommand(MyNotification myNotification)
        {
            if (myNotification == null)
            {
                return;
            }
            // Payload handed to the messaging handler: alert is the string "false", and
            // ExtraParams is passed as a JSON string.
            var tappedNotification = new Dictionary<string, object>
                                     {
                                         { "code", myNotification.Code },
                                         { "type", myNotification.Type },
                                         { "title", myNotification.Title },
                                         { "body", myNotification.Body },
                                         { "alert", "false" },
                                         { "extra_params", JsonConvert.SerializeObject(myNotification.ExtraParams)}
                                     };

            // The cache item and its displayed wrapper are separate objects created by Transform,
            // so both are marked Read for the change to show at once without another fetch.
            if (myNotification.Status != MessageStatus.Read)
            {
                var realmItem = _notificationsCache.Items.First(notification => notification.Code == myNotification.Code);
                
                realmItem.Status = MessageStatus.Read;

                Notifications.First(notification => notification.Code == myNotification.Code).Status = MessageStatus.Read;
                
            }

            await _messagingHandler.HandleTappedNotification(tappedNotification);
        }

        private async Task<IEnumerable<Notification>> ExecuteRefreshNotificationsCommand()
        {
            // The empty list flows through EditDiff and clears any cached notifications.
            if (IsGuest)
            {
                return new List<Notification>();
            }

            var notificationsResponse = await
                _messagingService.GetNotifications(NotificationCriteria.CreateNotificationCriteria(0, PageSize));

            await UpdateMessageStatuses(notificationsResponse.Data);

            // A null Data makes the comparison false, so load-more is turned off; 20 items keep it
            // on.
            IsThereMoreNotifications = notificationsResponse.Data?.Count >= PageSize;

            return notificationsResponse.Data;
        }

        private async Task<IEnumerable<Notification>> ExecuteLoadMoreNotificationsCommand()
        {
            // The cache count is the offset: with 20 cached, the request starts at 20 and also
            // carries the last loaded code.
            var notificationsResponse = await
                _messagingService.GetNotifications(
                    NotificationCriteria.CreateNotificationCriteria(_notificationsCache.Items.Count(),
                                                           PageSize,
                                                           lastLoadedMessageCode: _lastLoadedMessageCode));

            await UpdateMessageStatuses(notificationsResponse.Data);

            // A full page means more may follow: 20 returned keeps load-more enabled, 19 disables
            // it. Refresh sets this flag the same way for the first page.
            IsThereMoreNotifications = notificationsResponse.Data.Count >= PageSize;

            return notificationsResponse.Data;
        }

        /// <summary>
        /// Acknowledges receipt for fetched messages on the server, then mirrors the change
        /// locally.
        /// </summary>
        private async Task UpdateMessageStatuses(IReadOnlyCollection<Notification> notifications)
        {
            if (notifications?.Count > 0)
            {
                // Read and Delivered messages are skipped, so a message is reported at most once
                // and a Read status is never downgraded.
                var unreadNotificationsList = notifications
                    .Where(notification => notification.Status is not MessageStatus.Read and not MessageStatus.Delivered)
                    .ToList();

                var messageStatuses = unreadNotificationsList
                    .Select(notification => new Models.MessageStatus
                                            {
                                                MessageCode = notification.Code,
                                                Status = MessageStatus.Delivered
                                            })
                    .ToList();

                // Sends all statuses in a single call, and only when there is at least one.
                if (messageStatuses.Any())
                {
                    await _messagingService.UpdateMessageStatus(messageStatuses.ToList());
                }

                // Runs only after the server call returns, so if that call throws, the local
                // statuses stay unchanged. The returned list then already shows Delivered when it
                // reaches the cache.
                foreach (var notification in unreadNotificationsList)
                {
                    notification.Status = MessageStatus.Delivered;
                }
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The stored role drives IsGuest, which decides whether refresh calls the service at
            // all.
            var userSettings =
                await _userSettingsManager.GetSettings();

            UserRole = userSettings.UserRole;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Refreshes on every arrival, including back navigation, before any tab switch.
            await RefreshNotificationsCommand.Execute();

            // A back navigation may carry a SelectedTab value, and that tab is then selected after
            // the refresh.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.TryGetValue("SelectedTab", out string tabToSelect))
            {
                await NavigationService.SelectTabAsync(tabToSelect);
            }
        }

        /// <summary>
        /// Set from outside through IActiveAware; each change raises IsActiveChanged via the
        /// constructor subscription.
        /// </summary>
        [Reactive] public bool IsActive { get; set; }

        public event EventHandler IsActiveChanged;
    }
}
