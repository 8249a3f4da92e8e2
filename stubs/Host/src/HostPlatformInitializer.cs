// Stand-in for the Android head's IPlatformInitializer: registers what the head would register for the phone.
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Extensions;
using ImageCropper.Forms;
using ImageCropper.Forms.Abstractions;
using Prism;
using Prism.Ioc;

namespace Dalberex.Host
{
    internal sealed class HostPlatformInitializer : IPlatformInitializer
    {
        private readonly string _dataDirectory;

        public HostPlatformInitializer(string dataDirectory)
        {
            _dataDirectory = dataDirectory;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterBaseDalberexInfoServices();
            containerRegistry.RegisterInstance<INativeService>(new HostNativeService(_dataDirectory));
            containerRegistry.RegisterSingleton<IPushNotificationManager, HostPushNotificationManager>();
            containerRegistry.RegisterInstance<IFileManager2>(new HostFileManager(_dataDirectory));
            containerRegistry.RegisterInstance<IFileManager>(new HostFileManager(_dataDirectory));
            containerRegistry.RegisterSingleton<IIntercomService, HostIntercomService>();
            containerRegistry.RegisterSingleton<IInAppReview, HostInAppReview>();
            containerRegistry.RegisterSingleton<IFacebookTracker, HostFacebookTracker>();
            containerRegistry.RegisterSingleton<IFirebaseTracker, HostFirebaseTracker>();
            containerRegistry.RegisterSingleton<IAdjustEventTracker, HostAdjustEventTracker>();
            containerRegistry.RegisterSingleton<IImageCropper, ImageCropperImplementation>();
        }
    }
}
