/*
 * Carries what a preview of one image needs: a URL, an image source or captured media file, edit
 * and download flags, and delete and retake callbacks. Deletion is allowed unless CanDelete is
 * cleared.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Provides the <see cref="Dalberex.Common.Models.ImagePreview"/>
    /// </summary>
    public sealed class ImagePreview : BindableObject
    {
        #region Properties
        public string? Url { get; set; }

        public ImageSource? Image { get; set; }

        public MediaFile? Stream { get; set; }

        public bool EnableEdit { get; set; }

        public bool EnableDownload { get; set; }

        public bool CanDelete { get; set; } = true;

        public Action? DeleteAction { get; set; }

        public Func<Task<ImageSource>>? RetakeAction { get; set; }
        #endregion Properties
    }
}
