/*
 * Service contracts shared by the app: a service-name marker, a REST data client returning
 * BaseResponse envelopes, blob storage for images and documents, a service with launcher, user
 * registration and logout calls, native device helpers, and a review trigger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Core.FE.XAM.Services.Abstractions.Interfaces
{
    public interface IBaseService
    {
        string BaseServiceName { get; }
    }

    public interface IDataService
    {
        /// <summary>
        /// Get is the only verb with caching options. In DataService, its cache is keyed by the
        /// full URL including the query, so different parameters are cached separately.
        /// </summary>
        Task<BaseResponse<T>> Get<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            bool cache = true, DataSource dataSource = DataSource.Auto, List<int> allowedStatusCodes = null);

        /// <summary>
        /// Here the allowed-codes list is named expectedResponses. DataService treats it exactly
        /// like allowedStatusCodes: listed codes are returned instead of thrown.
        /// </summary>
        Task<BaseResponse<T>> Post<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> expectedResponses = null);

        Task<BaseResponse<T>> Put<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null);

        Task<BaseResponse<T>> Delete<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null);

        Task<BaseResponse<T>> PostForm<T>(string serviceName, string actionName, object form, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null);
    }

    public interface IBlobService
    {
        /// <summary>
        /// The container defaults to the enum's zero value when omitted.
        /// </summary>
        Task<Image> UploadImageBlobAsync(MediaFile media, string imageNameMarker, AzureCloudStorageContainer storageContainer = default);

        Task DeleteBlobAsync(string blobName, AzureCloudStorageContainer storageContainer = default);

        Uri GetBlobImageUri(string imageName);

        /// <summary>
        /// Unlike the image upload, this takes no default container and returns a string rather
        /// than an Image.
        /// </summary>
        Task<string> UploadDocumentFileBlobAsync(FileResult fileResult, string imageNameMarker, AzureCloudStorageContainer storageContainer);
    }

    public interface IIntercomService
    {
        void SetLauncherVisibility(bool visible);

        void TryAndFixWindow();

        void Logout();

        void RegisterIdentifiedUser(string userId);
    }

    public interface INativeService
    {
        string DeviceId { get; }

        void CloseApp();

        void HideKeyboard();

        Task OpenStore();
    }

    public interface IInAppReview
    {
        void LaunchReview();
    }
}
