/*
 * Holds one image's validated source path, its displayed ImageSource and its captured media file
 * for data binding. Only the path and the source raise change notifications through Prism's
 * SetProperty.
 */
using System;
using Core.FE.XAM.Validations;
using Plugin.Media.Abstractions;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Provides the <see cref="Dalberex.Common.Models.ImagesIssue"/>
    /// </summary>
    public sealed class ImagesIssue : BindableBase
    {
        #region Properties
        private ValidatableObject<string> _imageSourcePath = new();
        public ValidatableObject<string> ImageSourcePath
        {
            get => _imageSourcePath;
            set => SetProperty(ref _imageSourcePath, value);
        }

        private ImageSource? _imageSource;
        public ImageSource? ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public MediaFile? MediaFile { get; set; }

        /// <summary>
        /// Starts at -1, which lies outside any list index, until a position is assigned.
        /// </summary>
        public int Index { get; set; } = -1;
        #endregion Properties
    }
}
