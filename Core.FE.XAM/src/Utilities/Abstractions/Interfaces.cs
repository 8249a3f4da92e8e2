/*
 * Declares contracts for reporting exceptions, capturing or picking images and videos, optionally
 * tied to a cloud storage container, and checking runtime permissions, plus the Permission values
 * those checks accept.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities.Abstractions.Models;
using ImageCropper.Forms.Abstractions;
using Plugin.Media.Abstractions;

namespace Core.FE.XAM.Utilities.Abstractions.Interfaces
{
    public interface IExceptionHandler
    {
        void Handle(Exception exception);

        /// <summary>
        /// Takes only a text source rather than an Exception; ExceptionHandler wraps it in a plain
        /// Exception before handling.
        /// </summary>
        Task HandleExceptionAsync(string source);
    }

    public interface IMediaHelper
    {
        /// <summary>
        /// The storage container parameter is optional and defaults to the enum's default value
        /// when omitted.
        /// </summary>
        Task<ImageMediaFile> TakePhotoAsync(string imageName, AzureCloudStorageContainer storageContainer = default);

        Task<ImageMediaFile> MediaPickerAsync(string imageName, AzureCloudStorageContainer storageContainer = default);

        Task<MediaFile> MediaPickerCroppedAsync(CropImageOptions options, bool allowCamera = false);

        Task DeleteImageAsync(string imageCode, AzureCloudStorageContainer storageContainer = default);
    }

    public interface ICameraService
    {
        /// <summary>
        /// Width and height are nullable and default to 0 when the caller passes nothing.
        /// </summary>
        Task<MediaFile> TakePhotoAsync(int? width = 0, int? height = 0);

        Task<MediaFile> PickPhotoAsync(int? width = 0, int? height = 0);

        Task<MediaFile> TakeVideoAsync(int? width = 0, int? height = 0);

        Task<MediaFile> PickVideoAsync(int? width = 0, int? height = 0);

        Task<MediaFile> MediaPickerAsync(int? width = 0, int? height = 0);
    }

    public interface IPermissionHandler
    {
        /// <summary>
        /// Returns a bool for a single Permission value per call.
        /// </summary>
        Task<bool> CheckPermission(Permission permission);
    }
}

namespace Core.FE.XAM.Utilities.Abstractions.Models
{
    public enum Permission
    {
        Camera,
        Photos,
        WriteExternalStorage,
        Location
    }
}
