/*
 * Maps a push message's dictionary onto a PushNotification. Code, type, title and body are read
 * from lowercase keys through Convert.ToString, and they are null when the key is missing. Alert
 * is true when the "alert" key is absent or its text equals "True" in any case, so "false" or "1"
 * give false. Extra params may be a JSON string or a dictionary, and they fall back to an empty
 * dictionary, so ExtraParams is never null.
 */
using System;
using System.Collections.Generic;
using Dalberex.Modules.Messaging.Models;
using Newtonsoft.Json;

namespace Dalberex.Modules.Messaging.Services.Messaging
{
    public sealed class PushNotificationFactory : IPushNotificationFactory
    {
        #region -- IPushNotificationFactory Implementation --

        public PushNotification Create(IDictionary<string, object> pushData)
        {
            return new PushNotification
                   {
                       Code = Read(pushData, "code"),
                       Type = Read(pushData, "type"),
                       Title = Read(pushData, "title"),
                       Body = Read(pushData, "body"),
                       Alert = !pushData.ContainsKey("alert") || string.Equals(Read(pushData, "alert"), bool.TrueString, StringComparison.OrdinalIgnoreCase),
                       ExtraParams = ReadExtraParams(pushData)
                   };
        }

        #endregion

        /// <summary>
        /// TryGetValue keeps a missing key from throwing; a present key with a null value gives an
        /// empty string from Convert.ToString.
        /// </summary>
        private static string Read(IDictionary<string, object> pushData, string key) =>
            pushData.TryGetValue(key, out var value) ? Convert.ToString(value) : null;

        /// <summary>
        /// Example: the string '{"id":5}' becomes a one-entry dictionary, and the JSON literal null
        /// becomes an empty one; malformed JSON throws from the deserializer. A dictionary value is
        /// copied into a new Dictionary.
        /// </summary>
        private static Dictionary<string, object> ReadExtraParams(IDictionary<string, object> pushData)
        {
            pushData.TryGetValue("extra_params", out var extraParams);

            return extraParams switch
            {
                string json => JsonConvert.DeserializeObject<Dictionary<string, object>>(json),
                IDictionary<string, object> dictionary => new Dictionary<string, object>(dictionary),
                _ => null
            } ?? new Dictionary<string, object>();
        }
    }
}
