/*
 * Converts each push message received from the Azure notification hub into the key-value
 * dictionary used by the push notification plugin, then hands it to the plugin. The body and title
 * go in first. Data entries follow unless their key is already present. The two
 * localization-argument entries are turned from bracketed text into string arrays. The dictionary
 * is then passed to the plugin's non-public static RegisterData method, which is found by
 * reflection and cached in static fields. Finally it goes to the current notification handler's
 * OnReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Plugin.PushNotification;
using WindowsAzure.Messaging.NotificationHubs;

namespace Dalberex.Droid.Services
{
    internal sealed class DalberexNotificationHubListener : Java.Lang.Object, INotificationListener
    {
        private static Type? _pushNotificationManagerType;
        private static MethodInfo? _registerDataMethodInfo;

        public void OnPushNotificationReceived(Context context, INotificationMessage message)
        {
            var notificationData = new Dictionary<string, object>();

            if (!string.IsNullOrWhiteSpace(message.Body))
                notificationData.Add("body", message.Body);

            if (!string.IsNullOrWhiteSpace(message.Title))
                notificationData.Add("title", message.Title);

            // Data entries never overwrite the body or title, and a missing Data collection adds
            // no entries.
            foreach (var (itemKey, itemValue) in message?.Data ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                if (!notificationData.ContainsKey(itemKey))
                    notificationData.Add(itemKey, itemValue);
            }

            foreach (var itemKey in new []{ "title_loc_args", "body_loc_args" })
            {
                if (!notificationData.ContainsKey(itemKey))
                    continue;

                if (notificationData[itemKey] is string argsValue)
                {
                    // For example, "[a, b]" becomes the array a, b. Any value that is "[]" or
                    // lacks either bracket, such as "a,b", becomes an empty array.
                    if (argsValue.StartsWith("[",StringComparison.Ordinal) && argsValue.EndsWith("]",StringComparison.Ordinal) && argsValue.Length > 2)
                    {
                        var args = argsValue.Substring(1, argsValue.Length - 2);
                        notificationData[itemKey] = args.Split(',')
                            .Select(t => t.Trim())
                            .ToArray();
                    }
                    else
                        notificationData[itemKey] = Array.Empty<string>();
                }
            }

            _pushNotificationManagerType ??= typeof(Plugin.PushNotification.PushNotificationManager);
            if (_registerDataMethodInfo == null)
            {
                try
                {
                    // If RegisterData cannot be found, GetMethod returns null, so the lookup is
                    // retried on later messages and the Invoke below is skipped.
                    _registerDataMethodInfo = _pushNotificationManagerType.GetMethod("RegisterData", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            _registerDataMethodInfo?.Invoke(null, new object[]{ notificationData });

            // If no handler is set, the data only reaches the plugin through RegisterData.
            CrossPushNotification.Current.NotificationHandler?.OnReceived(notificationData);
        }
    }
}
