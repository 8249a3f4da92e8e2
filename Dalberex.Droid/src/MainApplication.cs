/*
 * Sets up the Android process at startup. It records the instance as Current, initializes the push
 * plugin with a custom handler, and connects the plugin's token-refresh, received, opened and
 * deleted events to services taken from the Forms app's container. Each event looks up its service
 * only when it fires.
 */
using System;
using Android.App;
using Android.Runtime;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Dalberex.Droid.Handlers;
using Plugin.PushNotification;
using Prism.Ioc;

namespace Dalberex.Droid
{
    [Application]
    public sealed class MainApplication : Application
    {
        /// <summary>
        /// Xamarin.Android needs this constructor to wrap the Java-created instance; it adds no
        /// logic.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static MainApplication Current { get; private set; }

        /// <summary>
        /// This is resolved again on every use. It is null while App.Current is null, and then the
        /// handlers below skip the event.
        /// </summary>
        private static IMessagingHandler MessagingHandler => App.Current?.Container.Resolve<IMessagingHandler>();

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;

            PushNotificationManager.Initialize(this, new CustomPushNotificationHandler(), false);
            Services.PushNotificationManager.EnsureHubInitialized();

            CrossPushNotification.Current.OnTokenRefresh += (_, _) => App.Current?.Container.Resolve<IPushNotificationManager>().RegisterForPush();
            CrossPushNotification.Current.OnNotificationReceived += (_, e) => MessagingHandler?.HandleReceivedNotification(e.Data);
            CrossPushNotification.Current.OnNotificationOpened += (_, e) => MessagingHandler?.HandleTappedNotification(e.Data);
            CrossPushNotification.Current.OnNotificationDeleted += (_, e) => MessagingHandler?.HandleDeletedNotification(e.Data);
        }
    }
}
