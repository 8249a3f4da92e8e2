/*
 * Stands in for the app's data service: every verb records its call and body and answers from a
 * per-path script, falling back to an empty response. Tests fill Answers before calling and read
 * Calls and Bodies afterwards; both lists grow together, so an index in one matches the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Dalberex.Tests
{
    public sealed class ScriptedDataService : IDataService
    {
        /// <summary>
        /// Keyed by "service/action" with no verb, so one answer serves every verb on that path;
        /// the factory runs on each call.
        /// </summary>
        public Dictionary<string, Func<object>> Answers { get; } = new Dictionary<string, Func<object>>();

        public List<string> Calls { get; } = new List<string>();

        public List<object> Bodies { get; } = new List<object>();

        /// <summary>
        /// Counts calls of any verb to the path, since each entry ends with a space and the path.
        /// </summary>
        public int CallsTo(string path) => Calls.Count(call => call.EndsWith(" " + path));

        public Task<BaseResponse<T>> Get<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            bool cache = true, DataSource dataSource = DataSource.Auto, List<int> allowedStatusCodes = null) => Answer<T>("GET", serviceName, actionName, parameters);

        public Task<BaseResponse<T>> Post<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> expectedResponses = null) => Answer<T>("POST", serviceName, actionName, body);

        public Task<BaseResponse<T>> Put<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) => Answer<T>("PUT", serviceName, actionName, body);

        public Task<BaseResponse<T>> Delete<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) => Answer<T>("DELETE", serviceName, actionName, parameters);

        /// <summary>
        /// Form posts are logged as plain POST, so tests cannot tell them apart from Post.
        /// </summary>
        public Task<BaseResponse<T>> PostForm<T>(string serviceName, string actionName, object form, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) => Answer<T>("POST", serviceName, actionName, form);

        private Task<BaseResponse<T>> Answer<T>(string verb, string serviceName, string actionName, object body)
        {
            var path = serviceName + "/" + actionName;
            Calls.Add($"{verb} {path}");
            Bodies.Add(body);
            var answer = Answers.TryGetValue(path, out var make) ? make() : new BaseResponse<T>();
            // The JSON round trip turns an answer of any shape into BaseResponse<T> and gives each
            // call its own copy.
            return Task.FromResult(JsonConvert.DeserializeObject<BaseResponse<T>>(JsonConvert.SerializeObject(answer)));
        }
    }
}
