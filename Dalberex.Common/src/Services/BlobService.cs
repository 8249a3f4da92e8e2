/*
 * Uploads files and images to Azure Blob Storage and deletes blobs, reading the connection string,
 * container name, base URL and two logical folder names lazily from the configurations manager.
 * Each storage operation first awaits SetBlobKeys, which fills any settings field that is still
 * null and creates the BlobServiceClient once, so later calls reuse them. An upload name is built
 * from a service folder chosen by AzureCloudStorageContainer, a local-time year/month/day/hour
 * path, a caller marker, a new GUID and the source file's extension. GetBlobImageUri instead
 * relies on the two lazy properties and needs no client.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using HeyRed.Mime;
using Plugin.Media.Abstractions;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Xamarin.Essentials;

namespace Dalberex.Common.Services
{
    public class BlobService : IBlobService
    {
        private readonly IConfigurationsManager _configurationsManager;

        [MaybeNull]
        [DisallowNull]
        private string _azureBlobConnectionString;

        [MaybeNull]
        [DisallowNull]
        private string _dalberexAzureBlobContainer;

        [MaybeNull]
        [DisallowNull]
        private string _dalberexAzureBlobBaseUrl;

        [MaybeNull]
        [DisallowNull]
        private string _dalberexAzureBlobVehicleLogicalFolder;

        [MaybeNull]
        [DisallowNull]
        private string _dalberexAzureBlobIdentityLogicalFolder;

        [MaybeNull]
        [DisallowNull]
        private BlobServiceClient _blobServiceClient;

        /// <summary>
        /// Reloads from configuration whenever the cached value is null, empty or whitespace. Each
        /// such load also pushes the value into ImageManager.BaseBlobUrl as a side effect.
        /// </summary>
        public string DalberexAzureBlobBaseUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_dalberexAzureBlobBaseUrl)) return _dalberexAzureBlobBaseUrl;

                _dalberexAzureBlobBaseUrl = _configurationsManager.Configurations.Identity.DalberexAzureBlobBaseUrl;
                ImageManager.BaseBlobUrl = _dalberexAzureBlobBaseUrl;

                return _dalberexAzureBlobBaseUrl;
            }
        }


        /// <summary>
        /// Same lazy loading as the base URL property, but without the ImageManager side effect.
        /// </summary>
        public string DalberexAzureBlobContainer
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_dalberexAzureBlobContainer)) return _dalberexAzureBlobContainer;

                _dalberexAzureBlobContainer = _configurationsManager.Configurations.Identity.DalberexAzureBlobContainer;

                return _dalberexAzureBlobContainer;
            }
        }

        public BlobService(IConfigurationsManager configurationsManager) => _configurationsManager = configurationsManager;


        /// <summary>
        /// Each field is assigned only while it is still null, so configuration is read once per
        /// instance; the work is synchronous and a completed Task is returned. MemberNotNull tells
        /// the compiler these fields are non-null afterwards, which is why callers await this
        /// method before touching them.
        /// </summary>
        [MemberNotNull(nameof(_azureBlobConnectionString), nameof(_dalberexAzureBlobContainer), nameof(_dalberexAzureBlobBaseUrl), nameof(_dalberexAzureBlobVehicleLogicalFolder), nameof(_dalberexAzureBlobIdentityLogicalFolder), nameof(_blobServiceClient))]
        private Task SetBlobKeys()
        {
            _azureBlobConnectionString ??= _configurationsManager.Configurations.Identity.DalberexAzureBlobConnectionString;

            _dalberexAzureBlobContainer ??= _configurationsManager.Configurations.Identity.DalberexAzureBlobContainer;

            // On first use this goes through the property, so it also sets
            // ImageManager.BaseBlobUrl.
            _dalberexAzureBlobBaseUrl ??= DalberexAzureBlobBaseUrl;

            _dalberexAzureBlobVehicleLogicalFolder ??=
                _configurationsManager.Configurations.Identity.DalberexAzureBlobVehicleLogicalFolder;

            _dalberexAzureBlobIdentityLogicalFolder ??=
                _configurationsManager.Configurations.Identity.DalberexAzureBlobIdentityLogicalFolder;

            _blobServiceClient ??= new BlobServiceClient(_azureBlobConnectionString);

            return Task.CompletedTask;
        }


        /// <summary>
        /// A null image gives an empty name. Otherwise, for marker m, folder prefix
        /// vehicles/&lt;year&gt;/03/07/09/ and a source path ending in .jpg, the name is
        /// vehicles/&lt;year&gt;/03/07/09/m&lt;guid&gt;.jpg; the new GUID makes each call's name
        /// unique.
        /// </summary>
        private string GetImageName(MediaFile image, string imageNameMarker,
            AzureCloudStorageContainer storageContainer)
        {
            if (image == null) return string.Empty;

            var extension = new FileInfo(image.Path);

            return string.Format(
                "{0}{1}{2}{3}",
                GetLogicalFolderName(storageContainer),
                imageNameMarker,
                Guid.NewGuid(),
                extension.Extension);
        }

        /// <summary>
        /// Same naming as GetImageName, but the extension comes from the FileResult's FullPath.
        /// </summary>
        private string GetFileName(FileResult image, string imageNameMarker,
            AzureCloudStorageContainer storageContainer)
        {
            if (image == null) return string.Empty;

            var extension = new FileInfo(image.FullPath);

            return string.Format(
                "{0}{1}{2}{3}",
                GetLogicalFolderName(storageContainer),
                imageNameMarker,
                Guid.NewGuid(),
                extension.Extension);
        }

        /// <summary>
        /// Uses local time and pads month, day and hour to two digits, so month 3, day 7, hour 9
        /// becomes .../03/07/09/. The trailing slash separates this path from the marker that
        /// follows it.
        /// </summary>
        private string GetLogicalFolderName(AzureCloudStorageContainer storageContainer)
        {
            var serviceFolder = GetServiceFolder(storageContainer);
            var logicalFolderName = string.Format(
                "{0}/{1}/{2:00}/{3:00}/{4:00}/",
                serviceFolder,
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                DateTime.Now.Hour);

            return logicalFolderName;
        }


        /// <summary>
        /// Reads folder fields that SetBlobKeys fills, so it must run after that call.
        /// IdentityFolder picks the identity folder, and every other value, including unlisted
        /// ones, falls back to the vehicle folder.
        /// </summary>
        private string GetServiceFolder(AzureCloudStorageContainer storageContainer)
        {
            var serviceFolder = storageContainer switch
            {
                AzureCloudStorageContainer.IdentityFolder => _dalberexAzureBlobIdentityLogicalFolder,
                AzureCloudStorageContainer.VehicleFolder => _dalberexAzureBlobVehicleLogicalFolder,
                _ => _dalberexAzureBlobVehicleLogicalFolder,
            };

            return serviceFolder;
        }

        /// <summary>
        /// DeleteIfExistsAsync makes a missing blob a no-op rather than a failure. The blob is
        /// addressed by its full name, folder path included, inside the one configured container.
        /// </summary>
        public async Task DeleteBlobAsync(string blobName, AzureCloudStorageContainer storageContainer)
        {
            await SetBlobKeys();

            var containerClient = _blobServiceClient.GetBlobContainerClient(_dalberexAzureBlobContainer);

            var blobClient = containerClient.GetBlobClient(blobName);

            await blobClient.DeleteIfExistsAsync();
        }

        /// <summary>
        /// Does not await SetBlobKeys because the properties load their own values. The result is
        /// base URL/container/name, and the Uri constructor throws if the base URL is not absolute.
        /// </summary>
        public Uri GetBlobImageUri(string imageName)
        {
            var fileURL = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", DalberexAzureBlobBaseUrl,
                DalberexAzureBlobContainer, imageName);

            return new Uri(fileURL, UriKind.Absolute);
        }

        /// <summary>
        /// Uploads from the local file path, with a Content-Type that MimeTypesMap derives from the
        /// extension. Returns the generated blob name, which callers need for later deletes or
        /// URIs.
        /// </summary>
        public async Task<string> UploadDocumentFileBlobAsync(FileResult fileResult, string imageNameMarker,
            AzureCloudStorageContainer storageContainer)
        {
            await SetBlobKeys();

            var fileName = GetFileName(fileResult, imageNameMarker, storageContainer);
            var containerClient = _blobServiceClient.GetBlobContainerClient(_dalberexAzureBlobContainer);
            var blobClient = containerClient.GetBlobClient(fileName);

            await blobClient.UploadAsync(fileResult.FullPath,
                new BlobHttpHeaders { ContentType = MimeTypesMap.GetMimeType(fileResult.FullPath) });
            return fileName;
        }

        /// <summary>
        /// ImageCode and Url both receive the relative blob name, not a full URL; GetBlobImageUri
        /// turns that name into an absolute address.
        /// </summary>
        public async Task<Image> UploadImageBlobAsync(MediaFile media, string imageNameMarker,
            AzureCloudStorageContainer storageContainer)
        {
            await SetBlobKeys();

            var fileName = GetImageName(media, imageNameMarker, storageContainer);
            var containerClient = _blobServiceClient.GetBlobContainerClient(_dalberexAzureBlobContainer);
            var blobClient = containerClient.GetBlobClient(fileName);

            await blobClient.UploadAsync(media.Path,
                new BlobHttpHeaders { ContentType = MimeTypesMap.GetMimeType(media.Path) });

            return new Image
            {
                ImageCode = fileName,
                Url = fileName
            };
        }
    }
}
