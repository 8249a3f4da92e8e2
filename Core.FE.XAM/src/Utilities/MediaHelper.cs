/*
 * Wraps photo capture, picking, cropping and blob storage for images, and requests platform
 * permissions. Capture and pick results flow from the camera service into UploadAsync, which
 * stores the file through the blob service and pairs it with the returned image model. A null file
 * stops before any upload. Cropped picks are returned without being uploaded.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Models;
using ImageCropper.Forms.Abstractions;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public sealed class MediaHelper : IMediaHelper
    {
        private readonly ICameraService _cameraService;
        private readonly IBlobService _blobService;

        public MediaHelper(ICameraService cameraService, IBlobService blobService)
        {
            _cameraService = cameraService;
            _blobService = blobService;
        }

        public async Task<ImageMediaFile> TakePhotoAsync(string imageName, AzureCloudStorageContainer storageContainer = default) =>
            await UploadAsync(await _cameraService.TakePhotoAsync(), imageName, storageContainer);

        public async Task<ImageMediaFile> MediaPickerAsync(string imageName, AzureCloudStorageContainer storageContainer = default) =>
            await UploadAsync(await _cameraService.MediaPickerAsync(), imageName, storageContainer);

        /// <summary>
        /// allowCamera chooses the service's combined picker over the photo-library picker. Without
        /// a resolvable cropper the uncropped file is returned, and a null crop result gives null.
        /// </summary>
        public async Task<MediaFile> MediaPickerCroppedAsync(CropImageOptions options, bool allowCamera = false)
        {
            MediaFile file = allowCamera ? await _cameraService.MediaPickerAsync() : await _cameraService.PickPhotoAsync();
            // Resolution through ExceptionsHandler is tried first, and the Xamarin.Forms
            // DependencyService is the fallback.
            IImageCropper cropper = ExceptionsHandler.TryResolve<IImageCropper>() ?? DependencyService.Get<IImageCropper>();
            if (file == null || cropper == null)
            {
                return file;
            }

            CroppedImageFile cropped = await cropper.CropPhotoAsync(file.Path, options);
            // The new MediaFile takes the cropped file's GetStream method as its stream factory.
            return cropped == null ? null : new MediaFile(cropped.Path, cropped.GetStream);
        }

        /// <summary>
        /// A blank image code completes at once without calling the blob service.
        /// </summary>
        public Task DeleteImageAsync(string imageCode, AzureCloudStorageContainer storageContainer = default) =>
            string.IsNullOrWhiteSpace(imageCode) ? Task.CompletedTask : _blobService.DeleteBlobAsync(imageCode, storageContainer);

        private async Task<ImageMediaFile> UploadAsync(MediaFile file, string imageName, AzureCloudStorageContainer storageContainer)
        {
            if (file == null)
            {
                return null;
            }

            Models.Image image = await _blobService.UploadImageBlobAsync(file, imageName, storageContainer);
            return new ImageMediaFile { MediaFile = file, Image = image };
        }
    }

    public sealed class PermissionHandler : IPermissionHandler
    {
        /// <summary>
        /// Each supported Permission maps to one Xamarin.Essentials permission type. Any other
        /// value returns false without prompting.
        /// </summary>
        public Task<bool> CheckPermission(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return Ensure<Permissions.Camera>();
                case Permission.Photos:
                    return Ensure<Permissions.Photos>();
                case Permission.WriteExternalStorage:
                    return Ensure<Permissions.StorageWrite>();
                case Permission.Location:
                    return Ensure<Permissions.LocationWhenInUse>();
                default:
                    return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Checks the current status first and only prompts when it is not granted, so an already
        /// granted permission never shows a dialog. Any result other than Granted after the request
        /// returns false.
        /// </summary>
        private static async Task<bool> Ensure<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }

            return status == PermissionStatus.Granted;
        }
    }
}
