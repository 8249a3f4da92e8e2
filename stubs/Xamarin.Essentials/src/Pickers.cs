// Stand-in for Xamarin.Essentials 1.8 (FileResult, MediaPicker, FilePicker): the picked file is the one the host sets in DeviceHost.PickedFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        private static readonly Dictionary<string, string> _contentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".webp", "image/webp" },
            { ".pdf", "application/pdf" },
            { ".mp4", "video/mp4" },
            { ".mov", "video/quicktime" }
        };

        public FileResult(string fullPath)
            : this(fullPath, null)
        {
        }

        public FileResult(string fullPath, string contentType)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            ContentType = contentType
                ?? (_contentTypes.TryGetValue(Path.GetExtension(fullPath), out var type) ? type : "application/octet-stream");
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        internal static FileResult FromHost(string call, IEnumerable<string> extensions)
        {
            var path = DeviceHost.PickedFile;
            var picked = !string.IsNullOrEmpty(path)
                && File.Exists(path)
                && (extensions == null || extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase));

            DeviceCalls.Record($"{call} {(picked ? path : "cancelled")}");
            return picked ? new FileResult(Path.GetFullPath(path)) : null;
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        private static readonly string[] _photoTypes = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };
        private static readonly string[] _videoTypes = { ".mp4", ".mov" };

        /// <summary>
        /// No picker is shown: the host's file is returned if it exists and has a photo extension,
        /// and the options are ignored.
        /// </summary>
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(FileResult.FromHost("MediaPicker.PickPhotoAsync", _photoTypes));

        /// <summary>
        /// No camera is opened: capturing returns the host's picked file just as picking does.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(FileResult.FromHost("MediaPicker.CapturePhotoAsync", _photoTypes));

        public static Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(FileResult.FromHost("MediaPicker.PickVideoAsync", _videoTypes));

        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(FileResult.FromHost("MediaPicker.CaptureVideoAsync", _videoTypes));
    }

    public class FilePickerFileType
    {
        private readonly string[] _extensions;

        private FilePickerFileType(params string[] extensions)
        {
            _extensions = extensions;
        }

        public static FilePickerFileType Images { get; } = new FilePickerFileType(".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp");

        public static FilePickerFileType Videos { get; } = new FilePickerFileType(".mp4", ".mov");

        public IEnumerable<string> Value => _extensions;
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// No file dialog is shown: the host's file is returned if its extension is one of the
        /// requested types, and the title is ignored.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) =>
            Task.FromResult(FileResult.FromHost("FilePicker.PickAsync", options?.FileTypes?.Value));
    }
}
