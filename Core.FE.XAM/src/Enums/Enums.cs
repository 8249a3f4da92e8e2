/*
 * Enumerations for data sources, storage containers, image sizes, media, casing strategy,
 * languages and file types.
 */
using System.ComponentModel;

namespace Core.FE.XAM.Enums
{
    public enum DataSource
    {
        Auto,
        Remote,
        Network,
        WebApi,
        Cache,
        LocalStorage,
        CacheAndDataThenExpire
    }

    public enum AzureCloudStorageContainer
    {
        AccidentReports,
        AdsMedia,
        Custom,
        DalberexBlobCloudStorage,
        Documents,
        IdentityFolder,
        ImagesTwo,
        License,
        Messages,
        Profile,
        ProfileContainerName,
        SupportedDocument,
        Vehicle,
        Vehicles,
        VehicleFolder,
        azurecloudstorage,
        mtbbimages
    }

    /// <summary>
    /// ImageConverter maps numeric parameters only to Small, Medium and Large, and otherwise falls
    /// back to Original.
    /// </summary>
    public enum ImageSize
    {
        Original,
        Not_Resized,
        Small,
        Medium,
        MediumSquare,
        Square,
        Profile,
        Large,
        Big,
        HdGallery
    }

    public enum MediaType
    {
        Camera,
        Gallery
    }

    public enum CaseStrategy
    {
        None
    }

    public enum Language
    {
        /// <summary>
        /// The Description holds the culture code that CultureManager reads through EnumsNET to
        /// create a CultureInfo and to match the current language.
        /// </summary>
        [Description("ar")]
        Arabic,
        [Description("en")]
        English
    }

    public enum FileType
    {
        Image
    }
}
