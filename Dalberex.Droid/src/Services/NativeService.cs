/*
 * Android implementations of device actions, each run against the Activity passed to the
 * constructor.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views.InputMethods;
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Dalberex.Droid.Services
{
    public sealed class NativeService : INativeService
    {
        private readonly Activity _activity;

        public NativeService(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Read from the secure settings' ANDROID_ID on every access.
        /// </summary>
        public string DeviceId => Settings.Secure.GetString(_activity.ContentResolver, Settings.Secure.AndroidId);

        public void CloseApp()
        {
            // Finishes this activity and the activities below it in its task, then kills the
            // process.
            _activity.FinishAffinity();
            Process.KillProcess(Process.MyPid());
        }

        public void HideKeyboard()
        {
            var inputMethodManager = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
            // When Window is null, a null token is passed.
            inputMethodManager?.HideSoftInputFromWindow(_activity.Window?.DecorView.WindowToken, HideSoftInputFlags.None);
        }

        public Task OpenStore()
        {
            _activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse($"market://details?id={_activity.PackageName}")));
            return Task.CompletedTask;
        }
    }
}
