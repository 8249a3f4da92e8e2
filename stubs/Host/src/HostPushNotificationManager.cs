// Stand-in for the Android head's push registration (Notification Hubs): tells the backend which user this device's token belongs to.
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Messaging.Models;
using Dalberex.Modules.Messaging.Services.Messaging;

namespace Dalberex.Host
{
    internal sealed class HostPushNotificationManager : IPushNotificationManager
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly INativeService _nativeService;
        private readonly IMessagingService _messagingService;

        public HostPushNotificationManager(IUserSettingsManager userSettingsManager, INativeService nativeService, IMessagingService messagingService)
        {
            _userSettingsManager = userSettingsManager;
            _nativeService = nativeService;
            _messagingService = messagingService;
        }

        /// <summary>
        /// Made from the device id; a real registration uses a token issued by the push service.
        /// </summary>
        private string Token => "host-" + _nativeService.DeviceId;

        public async Task RegisterForPush()
        {
            var userSettings = await _userSettingsManager.GetSettings();
            var userId = string.IsNullOrWhiteSpace(userSettings?.UserId) ? null : userSettings.UserId;
            HeadlessPlatform.Record($"Push.Register {userId ?? "anonymous"}");
            await _messagingService.RegisterForPush(new RegisterUser { UserId = userId, DeviceId = _nativeService.DeviceId, PushNotificationToken = Token });
        }

        public async Task UnregisterForPush()
        {
            HeadlessPlatform.Record("Push.Unregister");
            await _messagingService.RegisterForPush(new RegisterUser { UserId = null, DeviceId = _nativeService.DeviceId, PushNotificationToken = Token });
        }
    }
}
