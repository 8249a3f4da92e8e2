/*
 * Receives installation save errors from the notification hub and ignores them, because the
 * handler body is empty.
 */
using Android.Runtime;
using Java.Lang;
using WindowsAzure.Messaging.NotificationHubs;

namespace Dalberex.Droid.Services
{
    internal sealed class DalberexNotificationHubInstallationSaveFailureListener : Java.Lang.Object, IInstallationAdapterErrorListener
    {
        public void OnInstallationSaveError(Exception p0)
        {
        }
    }
}
