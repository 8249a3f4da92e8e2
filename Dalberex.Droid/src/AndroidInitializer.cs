/*
 * Registers the Android implementations in the Prism container as the app starts. The shared
 * registrations go in first, then a native service bound to the launching activity, then
 * singletons for push notifications, files, in-app review, event trackers and image cropping.
 */
using Android.App;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Droid.Services;
using Dalberex.Extensions;
using ImageCropper.Droid;
using ImageCropper.Forms.Abstractions;
using Prism;
using Prism.Ioc;

namespace Dalberex.Droid
{
    public sealed class AndroidInitializer : IPlatformInitializer
    {
        private readonly Activity _activity;

        /// <summary>
        /// The activity is kept only to build the native service.
        /// </summary>
        public AndroidInitializer(Activity activity)
        {
            _activity = activity;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterBaseDalberexInfoServices();
            // One instance is built around the activity, so every resolve of INativeService shares
            // that same activity.
            containerRegistry.RegisterInstance<INativeService>(new NativeService(_activity));
            containerRegistry.RegisterSingleton<IPushNotificationManager, PushNotificationManager>();
            containerRegistry.RegisterSingleton<IFileManager, FileManager>();
            containerRegistry.RegisterSingleton<IFileManager2, FileManager>();
            containerRegistry.RegisterSingleton<IIntercomService, IntercomService>();
            containerRegistry.RegisterSingleton<IInAppReview, InAppReview>();
            containerRegistry.RegisterSingleton<IFacebookTracker, FacebookTracker>();
            containerRegistry.RegisterSingleton<IFirebaseTracker, FirebaseTracker>();
            containerRegistry.RegisterSingleton<IAdjustEventTracker, AdjustEventTracker>();
            containerRegistry.RegisterSingleton<IImageCropper, ImageCropperImplementation>();
        }
    }
}
