/*
 * Builds one HttpRequestMessage through chained calls, each setting one part and returning the
 * same builder. Build then merges the shared default headers under the request's own headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Implementations
{
    /// <summary>
    /// Collects the parts of one request; BaseApi.ExecuteAndParseToType sends it.
    /// </summary>
    public class RequestBuilder
    {
        private string _uri;
        /// <summary>
        /// GET unless Method is called; content stays null unless JsonContent is called.
        /// </summary>
        private HttpMethod _method = HttpMethod.Get;
        private HttpContent _content;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public RequestBuilder BaseUri(string uri)
        {
            _uri = uri;
            return this;
        }

        public RequestBuilder Method(HttpMethod method)
        {
            _method = method;
            return this;
        }

        public RequestBuilder JsonContent(object content)
        {
            _content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            return this;
        }

        public RequestBuilder AddHeader(string name, string value)
        {
            // Assigning through the indexer means a repeated name replaces the earlier value
            // instead of throwing.
            _headers[name] = value;
            return this;
        }

        /// <summary>
        /// One header per non-null property, named by its JsonProperty name where it has one.
        /// </summary>
        public RequestBuilder AddHeadersFromParams(object parameters)
        {
            // parameters must not be null, since GetType is called on it. Values go through their
            // own ToString, so culture-sensitive types such as DateTime follow the current
            // culture.
            foreach (var property in parameters.GetType().GetRuntimeProperties())
            {
                var value = property.GetValue(parameters);
                if (value == null)
                    continue;
                // A JsonProperty attribute whose PropertyName is null still falls back to the
                // property's own name.
                var name = property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? property.Name;
                AddHeader(name, value.ToString());
            }
            return this;
        }

        public HttpRequestMessage Build(IDictionary<string, string> defaultHeaders)
        {
            var request = new HttpRequestMessage(_method, _uri) { Content = _content };
            foreach (var header in defaultHeaders)
            {
                // A default is skipped when its value is null or when the request sets the same
                // name. For example, default "token"="a" with AddHeader("token","b") sends only
                // "b".
                if (header.Value != null && !_headers.ContainsKey(header.Key))
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            foreach (var header in _headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return request;
        }
    }
}
