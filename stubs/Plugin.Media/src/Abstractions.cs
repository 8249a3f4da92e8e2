// Stand-in for Xam.Plugin.Media 5 (Plugin.Media.Abstractions): MediaFile, the options and IMedia as the code uses them.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        Full = 3,
        Custom = 4,
        MaxWidthHeight = 5
    }

    /// <summary>
    /// Only size and quality are kept here; the plugin's options also name the directory, file name
    /// and camera.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile : IDisposable
    {
        private Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            if (_streamGetter == null)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }

            return _streamGetter();
        }

        public void Dispose() => _streamGetter = null;
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);

        Task<MediaFile> PickVideoAsync(CancellationToken token = default);

        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options, CancellationToken token = default);
    }
}
