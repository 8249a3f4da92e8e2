/*
 * Receives notice that a notification hub installation was saved and ignores it, because the
 * handler body is empty.
 */
using Android.Runtime;
using WindowsAzure.Messaging.NotificationHubs;

namespace Dalberex.Droid.Services
{
    internal sealed class DalberexNotificationHubInstallationSavedListener : Java.Lang.Object, IInstallationAdapterListener
    {
        public void OnInstallationSaved(Installation p0)
        {
        }
    }
}
