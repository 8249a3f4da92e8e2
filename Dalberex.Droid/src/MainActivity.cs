/*
 * The launcher activity: it starts Xamarin.Forms and the calendar, loads the app with the Android
 * registrations, and passes the launch intent and any later intent to the push notification
 * manager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Dalberex.Droid.Renderers;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dalberex.Droid
{
    [Activity(Label = "Dalberex", Icon = "@drawable/icon", Theme = "@style/Theme.MaterialComponents.Light.NoActionBar",
              MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTop,
              ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public sealed class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms is set up before the App is built, and the launch intent is handed over only
            // once the app is loaded.
            Forms.Init(this, savedInstanceState);
            Calendar.Init();
            LoadApplication(new App(new AndroidInitializer(this)));

            PushNotificationManager.ProcessIntent(this, Intent);
        }

        /// <summary>
        /// With SingleTop launch mode, an intent for the running activity arrives here instead of
        /// creating a new one, so these intents still reach the push manager.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            PushNotificationManager.ProcessIntent(this, intent);
        }
    }
}
