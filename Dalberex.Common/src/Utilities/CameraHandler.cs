/*
 * Implements ICameraService on top of the Plugin.Media CrossMedia API. Each capture or pick method
 * forces a full garbage collection and checks permissions through IPermissionHandler. If a
 * required permission is missing, the method returns null without opening any UI. Photos are
 * scaled and compressed before being returned, and taking a photo hides the intercom launcher
 * while the camera is open. MediaPickerAsync shows a dialog and routes the answer to the photo
 * pick or take method.
 */
using Core.FE.XAM.Resources;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Models;
using Dalberex.Common.Views.PopUps;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;

namespace Dalberex.Common.Utilities
{
    public class CameraHandler : ICameraService
    {
        private readonly IPermissionHandler _permissionHandler;
        private readonly IIntercomService _intercomService;

        public CameraHandler(IPermissionHandler permissionHandler, IIntercomService intercomService)
        {
            _permissionHandler = permissionHandler;
            _intercomService = intercomService;
        }

        public async Task<MediaFile> TakePhotoAsync(int? width = 0, int? height = 0)
        {
            // Forces a blocking, compacting collection of every generation before the media UI
            // opens.
            System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced, true, true);

            var cameraPermission = await _permissionHandler.CheckPermission(Permission.Camera);
            // Storage needs both Photos and WriteExternalStorage; the && short-circuits, so
            // WriteExternalStorage is checked only once Photos is granted.
            var storagePermission = await _permissionHandler.CheckPermission(Permission.Photos) && await _permissionHandler.CheckPermission(Permission.WriteExternalStorage);
            // Null means a permission was refused; callers have to treat it as no file.
            if (!cameraPermission || !storagePermission)
                return null;

            // The launcher is hidden only for the camera and shown again once the capture call
            // returns.
            _intercomService.TryAndFixWindow();
            _intercomService.SetLauncherVisibility(false);

            // PhotoSize.MaxWidthHeight with 1000 scales the longer side to 1000: a 4000×3000 photo
            // comes back as 1000×750, saved at quality 90.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 1000, CompressionQuality = 90});

            _intercomService.SetLauncherVisibility(true);
            return file;
        }

        public async Task<MediaFile> PickPhotoAsync(int? width = 0, int? height = 0)
        {
            System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced, true, true);

            var storagePermission = await _permissionHandler.CheckPermission(Permission.Photos) && await _permissionHandler.CheckPermission(Permission.WriteExternalStorage);
            if (!storagePermission)
                return null;

            _intercomService.TryAndFixWindow();
            // Same size and quality limits as TakePhotoAsync, but without hiding the launcher.
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 1000, CompressionQuality = 90});

            return file;
        }

        public async Task<MediaFile> TakeVideoAsync(int? width = 0, int? height = 0)
        {
            System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced, true, true);
            var cameraPermission = await _permissionHandler.CheckPermission(Permission.Camera);
            var storagePermission = await _permissionHandler.CheckPermission(Permission.Photos) && await _permissionHandler.CheckPermission(Permission.WriteExternalStorage);
            if (!cameraPermission || !storagePermission)
                return null;

            // Zero, -1 and missing sizes are dropped before the smaller one is taken: (1280, 720)
            // gives 720, (720, 0) gives 720. The defaults (0, 0) leave an empty sequence whose Min
            // over int? is null, so MaxWidthHeight stays null.
            var file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions
            {
                MaxWidthHeight = new[] { width, height }
                .Where(dim => dim.HasValue && dim != 0 && dim != -1)
                .Min()
            });

            return file;
        }

        public async Task<MediaFile> PickVideoAsync(int? width = 0, int? height = 0)
        {
            System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced, true, true);

            var storagePermission = await _permissionHandler.CheckPermission(Permission.Photos) && await _permissionHandler.CheckPermission(Permission.WriteExternalStorage);
            if (!storagePermission)
                return null;

            var file = await CrossMedia.Current.PickVideoAsync();
            return file;
        }

        /// <summary>
        /// Gallery goes to PickPhotoAsync and Camera to TakePhotoAsync, passing the sizes through;
        /// a null dialog result or any other choice returns null.
        /// </summary>
        public async Task<MediaFile> MediaPickerAsync(int? width = 0, int? height = 0)
        {
            var mediaPickerDialog = new MediaPickerDialog();
            var result = await mediaPickerDialog.Show();
            if (result != null)
            {
                switch (result)
                {
                    case MediaType.Gallery:
                        return await PickPhotoAsync(width, height);

                    case MediaType.Camera:
                        return await TakePhotoAsync(width, height);
                }
            }
            return null;
        }
    }
}
