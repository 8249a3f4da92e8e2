// Stand-in for Xam.Plugin.Media 5 (Plugin.Media): photos and videos come from the file the host supplies through the Essentials stand-in's MediaPicker.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<IMedia> _implementation = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => _implementation.Value;
    }

    internal sealed class MediaImplementation : IMedia
    {
        /// <summary>
        /// options are ignored here, so files keep their picked size and quality, whereas the
        /// plugin resizes and recompresses them as asked.
        /// </summary>
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) =>
            ToMediaFile(await MediaPicker.PickPhotoAsync(), token);

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) =>
            ToMediaFile(await MediaPicker.CapturePhotoAsync(), token);

        public async Task<MediaFile> PickVideoAsync(CancellationToken token = default) =>
            ToMediaFile(await MediaPicker.PickVideoAsync(), token);

        public async Task<MediaFile> TakeVideoAsync(StoreVideoOptions options, CancellationToken token = default) =>
            ToMediaFile(await MediaPicker.CaptureVideoAsync(), token);

        private static MediaFile ToMediaFile(FileResult result, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (result == null)
            {
                return null;
            }

            var folder = Path.Combine(FileSystem.AppDataDirectory, "Pictures");
            Directory.CreateDirectory(folder);

            var path = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss_fff}{Path.GetExtension(result.FullPath)}");
            File.Copy(result.FullPath, path, true);
            return new MediaFile(path, () => File.OpenRead(path));
        }
    }
}
