/*
 * Configures the app at startup for one server environment. A static constructor builds the four
 * feature settings objects and applies the Production environment. It then lets a DALBEREX_SERVER
 * variable of the form host:port replace the server address, and hands the final address to
 * DataService. SetEnvironment ties a mode to a server, a notification listen connection string
 * with its hub name, and a blob storage base that it also pushes to ImageManager; IsProduction
 * reads the mode stored there.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Services;
using Dalberex.Common.Enums;
using Segment.Model;

namespace Dalberex.Common.Settings
{
    public static class Settings
    {
        /// <summary>
        /// Each tuple pairs a server with its port; in the two production entries the Ip element
        /// holds a host name rather than an address.
        /// </summary>
        private static readonly (string Ip, ushort Port) _productionServerInfo = ("mobileapp.app-backend.example", 443);
        private static readonly (string Ip, ushort Port) _production2ServerInfo = ("app.app-backend.example", 443);
        private static readonly (string Ip, ushort Port) _stagingServerInfo = ("203.0.113.10", 80);
        private static readonly (string Ip, ushort Port) _localServerInfo = ("192.168.10.169", 45457);

        // Notification info
        private static readonly (string EndPointName, string Key, string HubName) _productionDefaultConnectionStringParams = ("DefaultListenSharedAccessSignature", "YOUR_PRODUCTION_LISTEN_KEY", "DalberexProductionHub");
        private static (string EndPointName, string Key, string HubName) _productionFullConnectionStringParams = ("DefaultFullSharedAccessSignature", "YOUR_PRODUCTION_FULL_KEY", "DalberexProductionHub");
        private static readonly (string EndPointName, string Key, string HubName) _devDefaultConnectionStringParams = ("DefaultListenSharedAccessSignature", "YOUR_DEV_LISTEN_KEY", "DalberexHub");
        private static (string EndPointName, string Key, string HubName) _devFullConnectionStringParams = ("DefaultFullSharedAccessSignature", "YOUR_DEV_FULL_KEY", "DalberexHub");

        /// <summary>
        /// Placeholder {0} takes the endpoint name and {1} the key from a params tuple; the hub
        /// name is not part of the string and is stored in NotificationHubName instead.
        /// </summary>
        private const string ListenConnectionStringFormat = "Endpoint=sb://notify-namespace.servicebus.example/;SharedAccessKeyName={0};SharedAccessKey={1}";

        public const string AppName = "dalberex";

        public const string BaseApiUrl = "api";

        public const CaseStrategy CaseStrategy = Core.FE.XAM.Enums.CaseStrategy.None;

        // Api + URLs
        internal static string BaseServerUrl;
        /// <summary>
        /// The initializer runs before the static constructor, whose call to SetEnvironment
        /// replaces this 80, so the default is never seen afterwards.
        /// </summary>
        internal static int BaseServerPort = 80;
        private static EnvironmentMode _environmentMode;
        private static string _baseBlobUri;

        // Resource keys
        public const string AndroidAppCenterKey = "YOUR_ANDROID_APPCENTER_KEY";
        public const string IosAppCenterKey = "YOUR_IOS_APPCENTER_KEY";
        public const string GoogleApiKey = "YOUR_GOOGLE_API_KEY";
        public const string AdjustAppToken = "YOUR_ADJUST_APP_TOKEN";
        public const string AdjustDefaultTracker = "YOUR_ADJUST_TRACKER";
        public const string SegmentKey = "YOUR_SEGMENT_KEY";

        public const string AzureMapsKey = "YOUR_AZURE_MAPS_KEY";
        public const string GoogleMapsKey = "YOUR_GOOGLE_MAPS_KEY";

        // Notification info
        public static string ListenConnectionString;
        public static string NotificationHubName;

        // Feature settings
        public static readonly IdentitySettings Identity;
        public static readonly VehicleSettings Vehicle;
        public static readonly MessagingSettings Messaging;
        public static readonly PaymentSettings Payment;

        // Segment
        public static string SegmentAnonymousId;

        /// <summary>
        /// True only for Production and Production2; PreProduction, Local and Development read
        /// false. After the constructor's Production call it is true.
        /// </summary>
        public static bool IsProduction
        {
            get => _environmentMode switch
            {
                EnvironmentMode.Production => true,
                EnvironmentMode.Production2 => true,
                _ => false
            };
        }
        public static Options SegmentContext { get; set; }

        static Settings()
        {
            Identity = new IdentitySettings();
            Vehicle = new VehicleSettings();
            Messaging = new MessagingSettings();
            Payment = new PaymentSettings();

            // Runs before the environment variable is read, so a valid DALBEREX_SERVER value
            // overrides the production server while the production notification and blob settings
            // remain.
            SetEnvironment(EnvironmentMode.Production);
            var server = Environment.GetEnvironmentVariable("DALBEREX_SERVER")?.Split(':');
            // Exactly two parts are required: "myhost:8080" becomes host myhost and port 8080,
            // while "myhost" or a value with more colons leaves the production server untouched. A
            // non-numeric port makes int.Parse throw inside the static constructor, which surfaces
            // as a TypeInitializationException on first use of Settings.
            if (server?.Length == 2)
            {
                (BaseServerUrl, BaseServerPort) = (server[0], int.Parse(server[1]));
            }
            // Called after the override so DataService receives the address as finally chosen,
            // together with BaseApiUrl and CaseStrategy.
            DataService.Configure(BaseServerUrl, BaseServerPort, BaseApiUrl, CaseStrategy);

            // A fresh GUID is drawn each time the type initializes, so the anonymous id changes
            // with every app process.
            SegmentAnonymousId = "Anon" + Guid.NewGuid();
        }

        /// <summary>
        /// Every case of the switch assigns all five listed members, which lets nullable analysis
        /// treat them as set once this method returns.
        /// </summary>
        [MemberNotNull(
            nameof(BaseServerUrl),
            nameof(BaseServerPort),
            nameof(ListenConnectionString),
            nameof(NotificationHubName),
            nameof(_baseBlobUri))]
        private static void SetEnvironment(EnvironmentMode environmentMode)
        {
            _environmentMode = environmentMode;
            switch (_environmentMode)
            {
                case EnvironmentMode.Production:
                    BaseServerUrl = _productionServerInfo.Ip;
                    BaseServerPort = _productionServerInfo.Port;
                    ListenConnectionString = string.Format(ListenConnectionStringFormat,
                        _productionDefaultConnectionStringParams.EndPointName,
                        _productionDefaultConnectionStringParams.Key);
                    NotificationHubName = _productionDefaultConnectionStringParams.HubName;
                    _baseBlobUri = "https://prodstorage.blob.example/dalberex/";
                    break;

                case EnvironmentMode.Production2:
                    BaseServerUrl = _production2ServerInfo.Ip;
                    BaseServerPort = _production2ServerInfo.Port;
                    ListenConnectionString = string.Format(ListenConnectionStringFormat,
                        _productionDefaultConnectionStringParams.EndPointName,
                        _productionDefaultConnectionStringParams.Key);
                    NotificationHubName = _productionDefaultConnectionStringParams.HubName;
                    _baseBlobUri = "https://prodstorage.blob.example/dalberex/";
                    break;

                // PreProduction points at the staging server but keeps the production notification
                // parameters and production blob storage.
                case EnvironmentMode.PreProduction:
                    BaseServerUrl = _stagingServerInfo.Ip;
                    BaseServerPort = _stagingServerInfo.Port;
                    ListenConnectionString = string.Format(ListenConnectionStringFormat,
                        _productionDefaultConnectionStringParams.EndPointName,
                        _productionDefaultConnectionStringParams.Key);
                    NotificationHubName = _productionDefaultConnectionStringParams.HubName;
                    _baseBlobUri = "https://prodstorage.blob.example/dalberex/";
                    break;

                // Local and Development share the local server and development blob storage; they
                // differ only in notification parameters, with Local using the production ones.
                case EnvironmentMode.Local:
                    BaseServerUrl = _localServerInfo.Ip;
                    BaseServerPort = _localServerInfo.Port;
                    ListenConnectionString = string.Format(ListenConnectionStringFormat,
                        _productionDefaultConnectionStringParams.EndPointName,
                        _productionDefaultConnectionStringParams.Key);
                    NotificationHubName = _productionDefaultConnectionStringParams.HubName;
                    _baseBlobUri = "https://devstorage.blob.example/dalberex/";
                    break;

                case EnvironmentMode.Development:
                    BaseServerUrl = _localServerInfo.Ip;
                    BaseServerPort = _localServerInfo.Port;
                    ListenConnectionString = string.Format(ListenConnectionStringFormat,
                        _devDefaultConnectionStringParams.EndPointName,
                        _devDefaultConnectionStringParams.Key);
                    NotificationHubName = _devDefaultConnectionStringParams.HubName;
                    _baseBlobUri = "https://devstorage.blob.example/dalberex/";
                    break;
            };

            // Runs after the switch so ImageManager builds image URLs against the storage base of
            // the chosen environment.
            ImageManager.BaseBlobUrl = _baseBlobUri;
        }
    }
}
