// Stand-in for the cropper screen of ImageCropper: the user keeps the picture as chosen; the request is recorded for the host.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ImageCropper.Forms.Abstractions;
using Xamarin.Essentials;

namespace ImageCropper.Forms
{
    public sealed class ImageCropperImplementation : IImageCropper
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<CroppedImageFile> CropPhotoAsync(string imagePath, CropImageOptions options = null, CancellationToken token = default)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                throw new ArgumentNullException(nameof(imagePath));
            }

            if (token.IsCancellationRequested)
            {
                return Task.FromResult<CroppedImageFile>(null);
            }

            DeviceCalls.Record($"ImageCropper.CropPhotoAsync {imagePath} {options?.AspectRatio?.ToString() ?? "free"}");
            return Task.FromResult(new CroppedImageFile(imagePath, () => File.OpenRead(imagePath)));
        }
    }
}
