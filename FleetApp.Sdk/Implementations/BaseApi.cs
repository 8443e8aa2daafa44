using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using FleetApp.Sdk.Exceptions;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Implementations
{
    public abstract class BaseApi
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Shared by every API object, so the key and token set at sign-in go with every later call.
        /// </summary>
        protected static Dictionary<string, string> DefaultHeaders { get; } = new Dictionary<string, string>();

        private readonly string _root;

        protected BaseApi(string root)
        {
            _root = root;
        }

        protected string CombineUrl(string path)
        {
            return UrlHelper.Combine(_root, path);
        }

        /// <summary>
        /// Sends the request; a status that is not a success throws HttpResponseException.
        /// </summary>
        protected async Task<T> ExecuteAndParseToType<T>(RequestBuilder builder)
        {
            using (var request = builder.Build(DefaultHeaders))
            using (var response = await Client.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                    throw await HttpResponseException.CreateException(response);
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
