/*
 * Builds and posts an Android notification from a push payload dictionary, replacing the plugin's
 * default handling. OnReceived starts from the PushNotificationManager defaults and overrides them
 * from well-known payload keys. It resolves sound, icon and color names to this app's resources,
 * and wraps the whole payload in intents for a tap, a dismissal and any matching category actions.
 * Non-public plugin members are looked up by reflection lazily, on first use. The base
 * OnBuildNotification hook receives the finished builder last, just before NotificationManager
 * posts it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Plugin.PushNotification;
using Java.Util;

namespace Dalberex.Droid.Handlers
{
    using Resources = Android.Content.Res.Resources;

    internal sealed class CustomPushNotificationHandler : DefaultPushNotificationHandler
    {
        private static readonly Lazy<MethodInfo> _isInForeground = new Lazy<MethodInfo>(() =>
            typeof(DefaultPushNotificationHandler).GetMethod("IsInForeground",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));

        /// <summary>
        /// Looked up by name once, on first Value access, and invoked on this instance with the
        /// builder and the payload dictionary.
        /// </summary>
        private static readonly Lazy<MethodInfo> _resolveLocalizedParameters =
            new Lazy<MethodInfo>(() => typeof(DefaultPushNotificationHandler).GetMethod(
                "ResolveLocalizedParameters",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));

        /// <summary>
        /// Static non-public member of PushNotificationManager, invoked through reflection with no
        /// arguments; a null result makes OnReceived fall back to the app's launch intent.
        /// </summary>
        private static readonly Lazy<MethodInfo> _defaultNotificationActivityType =
            new Lazy<MethodInfo>(() => typeof(PushNotificationManager).GetMethod(
                "DefaultNotificationActivityType",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly |
                BindingFlags.GetProperty));

        public override void OnReceived(IDictionary<string, object> parameters)
        {
            // A payload with an alert key posts nothing unless that value's text is exactly
            // "true", so "false" or "True" stops here; a payload without the key goes on.
            if (parameters.TryGetValue("alert", out var alert) && !string.Equals(alert?.ToString(), "true"))
                return;


            var context = Android.App.Application.Context;
            // Each value starts from the app or plugin default and is overwritten only when the
            // payload carries the matching key; the title starts as the application label.
            var id = 0;
            var title = context.ApplicationInfo?.LoadLabel(context.PackageManager);
            var body = string.Empty;
            string tag = null;
            var number = 0;
            var enableSound = PushNotificationManager.SoundUri;
            var largeIconDrawable = PushNotificationManager.LargeIconResource;
            var smallIconDrawable = PushNotificationManager.IconResource;
            var finalColor = PushNotificationManager.Color;
            var channelId = PushNotificationManager.DefaultNotificationChannelId;
            var showWhen = PushNotificationManager.ShouldShowWhen;

            // The body comes from the first key present, in this order: the configured
            // content-text key, then body, message, subtitle and text; once one matches, the rest
            // are ignored.
            if (!string.IsNullOrWhiteSpace(PushNotificationManager.NotificationContentTextKey) &&
                parameters.TryGetValue(PushNotificationManager.NotificationContentTextKey, out var contentText))
                body = contentText.ToString();
            else if (parameters.TryGetValue("body", out var bodyValue))
                body = $"{bodyValue}";
            else if (parameters.TryGetValue("message", out var message))
                body = $"{message}";
            else if (parameters.TryGetValue("subtitle", out var subtitle))
                body = $"{subtitle}";
            else if (parameters.TryGetValue("text", out var text))
                body = $"{text}";

            if (!string.IsNullOrWhiteSpace(PushNotificationManager.NotificationContentTitleKey) &&
                parameters.TryGetValue(PushNotificationManager.NotificationContentTitleKey, out var contentTitle))
            {
                title = contentTitle.ToString();
            }
            else if (parameters.TryGetValue("title", out var titleValue))
            {
                // A title with no body becomes the body and the app label stays as the title, e.g.
                // {title: "Hi"} gives title = app label and body = "Hi".
                if (!string.IsNullOrWhiteSpace(body))
                    title = $"{titleValue}";
                else
                    body = $"{titleValue}";
            }

            // The numeric id also keys replacement in NotificationManager; "42" gives 42, an
            // unconvertible value leaves 0 and the code key is then not consulted; without an id,
            // the hash of the code string is used.
            if (parameters.TryGetValue("id", out var idValue))
                try
                {
                    id = Convert.ToInt32(idValue);
                }
                catch (Exception)
                {
                }
            else if (parameters.TryGetValue("code", out var code))
                id = code?.ToString().GetHashCode() ?? 0;

            // An unconvertible number is ignored and leaves 0, which skips SetNumber below.
            if (parameters.TryGetValue("number", out var numberValue))
                try
                {
                    number = Convert.ToInt32(numberValue);
                }
                catch (Exception)
                {
                }

            // Compared after lowering case, so "True" and "true" both enable it and anything else
            // disables it.
            if (parameters.TryGetValue("show_when", out var showWhenValue))
                showWhen = $"{showWhenValue}".ToLower() == "true";

            if (parameters.TryGetValue("tag", out var tagValue))
                tag = tagValue.ToString();

            try
            {
                // The sound name is looked up as a raw resource of this package; e.g. "chime.mp3"
                // finds nothing, so everything from the last dot on is dropped and "chime" is
                // tried.
                if (parameters.TryGetValue("sound", out var sound))
                {
                    var soundFile = sound.ToString();
                    var soundFileResource = context.Resources?.GetIdentifier(soundFile, "raw",
                        Application.Context.PackageName) ?? 0;
                    if (soundFileResource == 0 && soundFile.IndexOf('.') != -1)
                    {
                        soundFile = soundFile.Substring(0, soundFile.LastIndexOf('.'));
                        soundFileResource = context.Resources?.GetIdentifier(soundFile, "raw",
                            Application.Context.PackageName) ?? 0;
                    }

                    // Builds an android.resource URI from the package name and the numeric
                    // resource id.
                    enableSound = new Android.Net.Uri.Builder().Scheme("android.resource")
                        ?.Path($"{Application.Context.PackageName}/{soundFileResource}")
                        ?.Build();
                }
            }
            catch (Resources.NotFoundException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whatever happened above, so a missing sound key or a failed lookup still
                // leaves the system's default notification sound.
                if (enableSound == null)
                    enableSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            }

            try
            {
                // The small icon name is tried first as a drawable, then as a mipmap.
                if (parameters.TryGetValue("icon", out var icon) && icon != null)
                {
                    try
                    {
                        smallIconDrawable = context.Resources?.GetIdentifier(icon.ToString(), "drawable",
                            Application.Context.PackageName) ?? 0;
                        if (smallIconDrawable == 0)
                            smallIconDrawable = context.Resources?.GetIdentifier($"{icon}", "mipmap",
                                Application.Context.PackageName) ?? 0;
                    }
                    catch (Resources.NotFoundException)
                    {
                    }
                }

                // A zero id, or one whose name lookup yields null or throws NotFoundException, is
                // replaced by the application icon.
                if (smallIconDrawable == 0)
                    smallIconDrawable = context.ApplicationInfo?.Icon ?? 0;
                else if (context.Resources?.GetResourceName(smallIconDrawable) == null)
                    smallIconDrawable = context.ApplicationInfo?.Icon ?? 0;
            }
            catch (Resources.NotFoundException)
            {
                smallIconDrawable = context.ApplicationInfo?.Icon ?? 0;
            }

            try
            {
                // The large icon resolves the same way but stays optional: 0 means none, and an id
                // that fails validation is reset to 0 rather than replaced.
                if (parameters.TryGetValue("large_icon", out var largeIconValue) && largeIconValue != null)
                {
                    largeIconDrawable = context.Resources?.GetIdentifier(
                        $"{largeIconValue}",
                        "drawable",
                        Application.Context.PackageName) ?? 0;
                    if (largeIconDrawable == 0)
                        largeIconDrawable = context.Resources?.GetIdentifier(
                            $"{largeIconValue}",
                            "mipmap",
                            Application.Context.PackageName) ?? 0;
                }

                if (largeIconDrawable > 0)
                {
                    if (context.Resources?.GetResourceName(largeIconDrawable) == null)
                        largeIconDrawable = 0;
                }
            }
            catch (Resources.NotFoundException)
            {
                largeIconDrawable = 0;
            }

            // Color.ParseColor takes forms such as "#RRGGBB" or "#AARRGGBB"; a value it rejects
            // keeps the configured color.
            if (parameters.TryGetValue("color", out var customColor) && customColor != null)
                try
                {
                    finalColor = Color.ParseColor(customColor.ToString());
                }
                catch (Exception)
                {
                }

            // The tap target is the configured activity type if it derives from Activity.
            // Otherwise it is the plugin's default activity type, and if that is null, the
            // package's launch intent.
            var intent = typeof(Activity).IsAssignableFrom(PushNotificationManager.NotificationActivityType)
                ? new Intent(Application.Context, PushNotificationManager.NotificationActivityType)
                : ((Type) _defaultNotificationActivityType.Value.Invoke(null, Array.Empty<object>()) == null
                    ? context.PackageManager.GetLaunchIntentForPackage(context.PackageName)
                    : new Intent(Application.Context,
                        (Type) _defaultNotificationActivityType.Value.Invoke(null,
                            Array.Empty<object>())));

            // Every payload entry is copied as a string, so the opened activity and the receivers
            // get the full payload plus the id and tag that identify this notification.
            var bundle = new Bundle();
            foreach (var parameter in parameters)
                bundle.PutString(parameter.Key, parameter.Value.ToString());

            bundle.PutInt("action_notification_id", id);
            if (!string.IsNullOrWhiteSpace(tag))
                bundle.PutString("action_notification_tag", tag);
            // PutExtras copies the bundle's current entries into the intent, so keys added to the
            // same bundle later do not change this intent.
            intent.PutExtras(bundle);
            if (PushNotificationManager.NotificationActivityFlags.HasValue)
                intent.SetFlags(PushNotificationManager.NotificationActivityFlags.Value);

            // A random request code keeps this notification's PendingIntents apart from earlier
            // ones. Android matches PendingIntents by request code and intent, not by extras, so a
            // reused code with UpdateCurrent would overwrite the extras of a notification still
            // showing.
            var requestCode = new Java.Util.Random().NextInt();
            var resultPendingIntent =
                PendingIntent.GetActivity(context, requestCode, intent, PendingIntentFlags.UpdateCurrent);

            // A channel_id in the payload replaces the default channel.
            if (parameters.TryGetValue("channel_id", out var incomingChannel) && incomingChannel != null)
                channelId = $"{incomingChannel}";

            // AutoCancel removes the notification when it is tapped; the timestamp is the time of
            // receipt.
            var builder = new NotificationCompat.Builder(context, channelId)
                .SetSmallIcon(smallIconDrawable)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                .SetContentIntent(resultPendingIntent);

            if (number > 0)
                builder.SetNumber(number);

            if ((int) Build.VERSION.SdkInt >= 17)
                builder.SetShowWhen(showWhen);

            if (largeIconDrawable > 0)
            {
                var resultLargeIconBitmap = BitmapFactory.DecodeResource(context.Resources, largeIconDrawable);
                builder.SetLargeIcon(resultLargeIconBitmap);
            }

            // Only the exact strings "true" or "1" turn this on.
            if (parameters.TryGetValue("full_screen_intent", out var fullScreenIntentValue) &&
                (string.Format("{0}", fullScreenIntentValue) == "true" ||
                 string.Format("{0}", fullScreenIntentValue) == "1"))
            {
                // Same request code and intent as the content intent, so Android resolves it to
                // the same PendingIntent.
                var pi = PendingIntent.GetActivity(context, requestCode, intent, PendingIntentFlags.UpdateCurrent);
                builder.SetFullScreenIntent(pi, true);
                builder.SetCategory("call");

                // Forcing priority to high feeds the pre-Oreo switch below, which then sets high
                // priority and vibration for this full-screen notification.
                parameters["priority"] = "high";
            }

            // Dismissal broadcasts the same payload bundle to the deleted receiver; a broadcast
            // PendingIntent stays distinct from the activity ones even with the shared request
            // code.
            var deleteIntent = new Intent(context, typeof(PushNotificationDeletedReceiver));
            deleteIntent.PutExtras(bundle);
            var deletePendingIntent =
                PendingIntent.GetBroadcast(context, requestCode, deleteIntent, PendingIntentFlags.UpdateCurrent);
            builder.SetDeleteIntent(deletePendingIntent);

            // Below API 26, priority, vibration and sound are set on the notification itself; from
            // API 26 on they are not set here, and the channel governs them.
            if ((int) Build.VERSION.SdkInt < 26)
            {
                if (parameters.TryGetValue("priority", out var low) && low != null)
                {
                    var priority = string.Format("{0}", low);
                    if (!string.IsNullOrWhiteSpace(priority))
                        switch (priority.ToLower())
                        {
                            // max, high, default and any unrecognized value vibrate, while low and
                            // min do not. The pattern alternates wait and vibrate times in
                            // milliseconds: wait 1 s, vibrate 1 s, wait 1 s, vibrate 1 s, wait 1
                            // s.
                            case "max":
                                builder.SetPriority((int) NotificationCompat.PriorityMax);
                                builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                                break;
                            case "high":
                                builder.SetPriority((int) NotificationCompat.PriorityHigh);
                                builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                                break;
                            case "default":
                                builder.SetPriority((int) NotificationCompat.PriorityDefault);
                                builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                                break;
                            case "low":
                                builder.SetPriority((int) NotificationCompat.PriorityLow);
                                break;
                            case "min":
                                builder.SetPriority((int) NotificationCompat.PriorityMin);
                                break;
                            default:
                                builder.SetPriority((int) NotificationCompat.PriorityDefault);
                                builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                                break;
                        }
                    else
                        builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                }
                else
                {
                    builder.SetVibrate(new long[] {1000, 1000, 1000, 1000, 1000});
                }

                try
                {
                    // Errors from SetSound are swallowed, so a bad sound URI does not stop the
                    // notification from being posted.
                    builder.SetSound(enableSound);
                }
                catch (Exception)
                {
                }
            }

            // Runs the base handler's private localization step by reflection on this builder and
            // payload.
            _resolveLocalizedParameters.Value.Invoke(this, new object[] {builder, parameters});

            if (finalColor.HasValue)
                builder.SetColor((int) finalColor.Value);

            // On API 16 and later, the expanded view shows the whole body through BigTextStyle
            // instead of a single truncated line.
            if ((int) Build.VERSION.SdkInt >= 16)
            {
                var bigTextStyle = new NotificationCompat.BigTextStyle();
                bigTextStyle.BigText(body);
                builder.SetStyle(bigTextStyle);
            }

            // The action category comes from category, but click_action wins when both are
            // present.
            var category = string.Empty;
            if (parameters.TryGetValue("category", out var categoryValue))
                category = categoryValue.ToString();

            if (parameters.TryGetValue("click_action", out var clickAction))
                category = clickAction.ToString();

            // Actions come only from registered user categories whose name equals that category,
            // ignoring case; each action of a matching category becomes one button, in list order.
            var notifUserCategories = CrossPushNotification.Current?.GetUserNotificationCategories();
            if (notifUserCategories != null && notifUserCategories.Length > 0)
                foreach (var userCategory in notifUserCategories)
                    if (userCategory != null)
                        if (userCategory.Actions != null && userCategory.Actions.Count > 0)
                            foreach (var action in userCategory.Actions)
                            {
                                // A fresh hash per action gives each action's PendingIntent its
                                // own request code, so actions do not replace one another.
                                var uniqueId = Guid.NewGuid().GetHashCode();
                                if (userCategory.Category.Equals(category,
                                        StringComparison.CurrentCultureIgnoreCase))
                                {
                                    Intent resultIntent;
                                    PendingIntent pendingResultIntent;
                                    NotificationCompat.Action notifAction;
                                    // Foreground actions open the same activity as a tap. Reply
                                    // actions broadcast to the reply receiver with a text input
                                    // keyed "Result", and any other type broadcasts to the action
                                    // receiver.
                                    if (action.Type == NotificationActionType.Foreground)
                                    {
                                        resultIntent = typeof(Activity).IsAssignableFrom(PushNotificationManager
                                                .NotificationActivityType)
                                            ? new Intent(Application.Context,
                                                PushNotificationManager.NotificationActivityType)
                                            : ((Type) _defaultNotificationActivityType.Value.Invoke(null,
                                                Array.Empty<object>()) == null
                                                ? context.PackageManager.GetLaunchIntentForPackage(context.PackageName)
                                                : new Intent(Application.Context,
                                                    (Type) _defaultNotificationActivityType.Value.Invoke(null,
                                                        Array.Empty<object>())));
                                        if (PushNotificationManager.NotificationActivityFlags.HasValue)
                                            resultIntent.SetFlags(PushNotificationManager.NotificationActivityFlags
                                                .Value);
                                        // The shared bundle takes this action's id and is then
                                        // copied into this intent, so each intent carries its own
                                        // action id while the bundle keeps the last one written.
                                        bundle.PutString("action_identifier", action.Id);
                                        resultIntent.PutExtras(bundle);
                                        pendingResultIntent = PendingIntent.GetActivity(context, uniqueId, resultIntent,
                                            PendingIntentFlags.UpdateCurrent);
                                        // The action icon name is resolved as a drawable of this
                                        // package; an unknown name gives 0.
                                        notifAction = new NotificationCompat.Action.Builder(
                                            context.Resources?.GetIdentifier(action.Icon, "drawable",
                                                Application.Context.PackageName) ?? 0,
                                            action.Title,
                                            pendingResultIntent).Build();
                                    }
                                    else if (action.Type == NotificationActionType.Reply)
                                    {
                                        var remoteInput = new AndroidX.Core.App.RemoteInput.Builder("Result")
                                            .SetLabel(action.Title)
                                            .Build();
                                        resultIntent =
                                            new Intent(context, typeof(PushNotificationReplyReceiver));
                                        bundle.PutString("action_identifier", action.Id);
                                        resultIntent.PutExtras(bundle);
                                        pendingResultIntent = PendingIntent.GetBroadcast(context, uniqueId,
                                            resultIntent,
                                            PendingIntentFlags.UpdateCurrent);
                                        // Generated replies are allowed, so the system may offer
                                        // suggested replies alongside the text input.
                                        notifAction = new NotificationCompat.Action.Builder(
                                                context.Resources?.GetIdentifier(action.Icon, "drawable",
                                                    Application.Context.PackageName) ?? 0,
                                                action.Title, pendingResultIntent)
                                            .SetAllowGeneratedReplies(true)
                                            .AddRemoteInput(remoteInput)
                                            .Build();
                                    }
                                    else
                                    {
                                        resultIntent =
                                            new Intent(context, typeof(PushNotificationActionReceiver));
                                        bundle.PutString("action_identifier", action.Id);
                                        resultIntent.PutExtras(bundle);
                                        pendingResultIntent = PendingIntent.GetBroadcast(context, uniqueId,
                                            resultIntent,
                                            PendingIntentFlags.UpdateCurrent);
                                        notifAction = new NotificationCompat.Action.Builder(
                                                context.Resources?.GetIdentifier(action.Icon, "drawable",
                                                    Application.Context.PackageName) ?? 0,
                                                action.Title,
                                                pendingResultIntent)
                                            .Build();
                                    }

                                    builder.AddAction(notifAction);
                                }
                            }

            // Subclass hook on the finished builder; it runs after everything above, so settings
            // made there override the ones set here.
            OnBuildNotification(builder, parameters);

            var manager = (NotificationManager) context.GetSystemService(Context.NotificationService);

            // With a tag, Android keys the notification by tag and id together; a later post with
            // the same key replaces it.
            if (string.IsNullOrWhiteSpace(tag))
            {
                manager?.Notify(id, builder.Build());
            }
            else
                manager?.Notify(tag, id, builder.Build());
        }
    }
}
