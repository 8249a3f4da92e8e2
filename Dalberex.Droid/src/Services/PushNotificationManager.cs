/*
 * Registers and unregisters this device for push notifications across three parties: the push
 * notification plugin that holds the device token, the Azure notification hub, and the app's
 * messaging backend. The hub and its three listeners live in static fields shared by all
 * instances. EnsureHubInitialized creates them once, and both hub helpers call it before use.
 * RegisterForPush first clears any earlier hub registration for the token. For a signed-in user it
 * then registers the token with role and user-device tags and informs the backend; without a user,
 * only the backend is told about the device. Registration errors go to the exception handler,
 * while unregistration errors are dropped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Settings;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Services.Messaging;
using Plugin.PushNotification;
using WindowsAzure.Messaging.NotificationHubs;
using Xamarin.Forms;

using Application = Android.App.Application;

namespace Dalberex.Droid.Services
{
    public class PushNotificationManager : IPushNotificationManager
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly INativeService _nativeService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IMessagingService _messagingService;

        /// <summary>
        /// The listeners are kept in static fields so that one instance of each is handed to the
        /// hub and stays referenced alongside it.
        /// </summary>
        private static IInstallationAdapterErrorListener? _notificationHubInstallationSaveFailureListener;
        private static IInstallationAdapterListener? _notificationHubInstallationSavedListener;
        private static INotificationListener? _notificationHubListener;

        private static WindowsAzure.Messaging.NotificationHub? Hub { get; set; }

        public PushNotificationManager(IUserSettingsManager userSettingsManager,
                                    INativeService nativeService,
                                    IExceptionHandler exceptionHandler,
                                    IMessagingService messagingService)
        {
            _userSettingsManager = userSettingsManager;
            _nativeService = nativeService;
            _exceptionHandler = exceptionHandler;
            _messagingService = messagingService;
        }

        [MemberNotNull(nameof(Hub),
                       nameof(_notificationHubInstallationSaveFailureListener),
                       nameof(_notificationHubInstallationSavedListener),
                       nameof(_notificationHubListener))]
        public static void EnsureHubInitialized()
        {
            // The ??= assignments run even when Hub already exists, but they leave existing
            // listeners in place, so repeated calls create nothing new.
            _notificationHubInstallationSaveFailureListener ??= new DalberexNotificationHubInstallationSaveFailureListener();
            _notificationHubInstallationSavedListener ??= new DalberexNotificationHubInstallationSavedListener();
            _notificationHubListener ??= new DalberexNotificationHubListener();

            // Hub serves as the initialized flag: once it is set, the listeners are not registered
            // again and Start is not repeated.
            if (Hub is not null)
                return;

            NotificationHub.SetInstallationSaveFailureListener(_notificationHubInstallationSaveFailureListener);
            NotificationHub.SetInstallationSavedListener(_notificationHubInstallationSavedListener);
            NotificationHub.SetListener(_notificationHubListener);

            // Start sets up the static NotificationHub API that handles tags and the user id. The
            // hub instance created next handles Register and UnregisterAll for the token. Both use
            // the same hub name and listen connection string.
            NotificationHub.Start(MainApplication.Current, Settings.NotificationHubName, Settings.ListenConnectionString);
            Hub = new WindowsAzure.Messaging.NotificationHub(Settings.NotificationHubName, Settings.ListenConnectionString, MainApplication.Current);
        }

        [MemberNotNull(nameof(Hub))]
        private Task RegisterForPushFromHub(string token, string[] tagsToBeSent)
        {
            EnsureHubInitialized();

            // The same tags are added to the static installation and sent with the registration
            // made through Hub.
            NotificationHub.AddTags(tagsToBeSent);
            Hub.Register(token, tagsToBeSent);

            return Task.CompletedTask;
        }

        [MemberNotNull(nameof(Hub))]
        private Task UnregisterForPushFromHub(string token)
        {
            EnsureHubInitialized();

            // ClearTags removes every installation tag and UnregisterAll drops every registration
            // for the token, so the next registration starts with no tags.
            NotificationHub.ClearTags();
            Hub.UnregisterAll(token);

            return Task.CompletedTask;
        }

        public async Task RegisterForPush()
        {
            try
            {
                var token = CrossPushNotification.Current.Token;
                // Without a token, the plugin is asked to obtain one and this call registers
                // nothing with the hub or the backend.
                if (string.IsNullOrWhiteSpace(token))
                {
                    CrossPushNotification.Current.RegisterForPushNotifications();
                    return;
                }

                // Earlier hub registrations for this token are removed before anything else, so a
                // change of user or role leaves no old tags behind.
                await UnregisterForPushFromHub(token).ConfigureAwait(false);

                var userSettings = await _userSettingsManager.GetSettings().ConfigureAwait(false);
                var userId = userSettings.UserId;

                if (string.IsNullOrWhiteSpace(userId))
                {
                    // With no user, the hub is left unregistered by the step above and its user id
                    // is cleared. The backend still learns of the device with a null UserId.
                    NotificationHub.SetUserId(null);

                    await _messagingService.RegisterForPush(new RegisterUser
                    {
                        UserId = null,
                        DeviceId = _nativeService.DeviceId,
                        PushNotificationToken = token
                    }).ConfigureAwait(false);
                }
                else
                {
                    var tags = new List<string>();

                    // Roles other than Driver and CarOwner add no role tag.
                    switch (userSettings.UserRole)
                    {
                        case UserRole.Driver:
                            tags.Add("DRIVER");
                            break;
                        case UserRole.CarOwner:
                            tags.Add("CAR_OWNER");
                            break;
                    }

                    // User id "u1" on device "d9" gives the tag "u1_d9".
                    tags.Add($"{userId}_{_nativeService.DeviceId}");

                    NotificationHub.SetUserId(userId);
                    
                    // The hub is registered before the backend is told. If the hub call throws,
                    // the backend call is skipped and the exception goes to the handler.
                    await RegisterForPushFromHub(token, tags.ToArray()).ConfigureAwait(false);

                    await _messagingService.RegisterForPush(new RegisterUser
                    {
                        UserId = userId,
                        DeviceId = _nativeService.DeviceId,
                        PushNotificationToken = token
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // A failure stops the sequence at that step, and earlier steps, such as the hub
                // unregister, are not undone.
                _exceptionHandler.Handle(exception);
            }
        }

        /// <summary>
        /// The backend is told first, then the hub, and the plugin is unregistered last, after both
        /// have used the token. Any exception is swallowed, so logging out goes on.
        /// </summary>
        public async Task UnregisterForPush()
        {
            try
            {
                var token = CrossPushNotification.Current.Token;
                if (!string.IsNullOrWhiteSpace(token))
                {
                    await _messagingService.RegisterForPush(new RegisterUser
                    {
                        UserId = null,
                        DeviceId = _nativeService.DeviceId,
                        PushNotificationToken = token
                    }).ConfigureAwait(false);

                    await UnregisterForPushFromHub(token).ConfigureAwait(false);

                    CrossPushNotification.Current.UnregisterForPushNotifications();
                }
            }
            catch (Exception exception)
            {
                // ignored
            }
        }
    }
}
