using Core.FE.XAM.Managers.Abstractions.Interfaces;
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
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterBaseDalberexInfoServices();
            containerRegistry.RegisterSingleton<IPushNotificationManager, PushNotificationManager>();
            containerRegistry.RegisterSingleton<IImageCropper, ImageCropperImplementation>();
        }
    }
}
