/*
 * Body of the login response, read with Newtonsoft.Json; AuthenticationApi.Authenticate fills
 * AuthToken itself after parsing, using the token it computed.
 */
using FleetApp.Sdk.Dto.Objects;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto
{
    public class AuthenticationDto : BaseObject
    {
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        public string Name { get; set; }

        public string Rights { get; set; }

        public string AuthToken { get; set; }

        [JsonProperty("multi_user")]
        public MultiUserObject MultiUser { get; set; }
    }
}
