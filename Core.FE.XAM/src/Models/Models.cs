/*
 * Plain data models: a response envelope filled from JSON, an image reference, a media file paired
 * with its image, a user session and a key/value setting. The envelope accepts a token under
 * either AccessToken or access_token, and it derives success from both its body code and the HTTP
 * status.
 */
using System;
using Newtonsoft.Json;

namespace Core.FE.XAM.Models
{
    public class BaseResponse<T>
    {
        public T Data { get; set; }

        public int SuccessCode { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// Json.NET fills this write-only private property from access_token. It only sets
        /// AccessToken while that is still null, so a value already read from AccessToken is kept.
        /// </summary>
        [JsonProperty("access_token")]
        private string OAuthAccessToken
        {
            set => AccessToken ??= value;
        }

        /// <summary>
        /// Excluded from JSON; set from the HTTP response after the body has been parsed.
        /// </summary>
        [JsonIgnore]
        public int StatusCode { get; set; }

        [JsonIgnore]
        public bool IsSuccess => SuccessCode == 0 && (StatusCode == 0 || StatusCode >= 200 && StatusCode < 300);
    }

    public class Image
    {
        private bool? _isValid;

        public Image()
        {
        }

        public Image(string imageCode)
        {
            ImageCode = imageCode;
        }

        public string ImageCode { get; set; }

        public string Url { get; set; }

        public bool IsValid
        {
            // Until the flag is set, validity is recomputed on each read from whether ImageCode or
            // Url has text. Once set, the stored flag wins even if those values change.
            get => _isValid ?? (!string.IsNullOrWhiteSpace(ImageCode) || !string.IsNullOrWhiteSpace(Url));
            set => _isValid = value;
        }
    }

    public class ImageMediaFile
    {
        public Plugin.Media.Abstractions.MediaFile MediaFile { get; set; }

        public Image Image { get; set; }
    }

    public class UserSession
    {
        public UserSession()
        {
        }

        public UserSession(string userId, string token, string userCountry)
        {
            UserId = userId;
            Token = token;
            UserCountry = userCountry;
        }

        public string UserId { get; set; }

        public string Token { get; set; }

        public string UserCountry { get; set; }

        public DateTime? ExpiresAt { get; set; }

        [JsonIgnore]
        public bool IsAnonymous => string.IsNullOrWhiteSpace(Token);
    }

    public class Setting
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
