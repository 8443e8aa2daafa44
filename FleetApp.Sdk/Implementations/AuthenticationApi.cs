/*
 * Logs in and keeps the resulting credentials as default headers on this instance. The password
 * itself is not posted: CreateToken derives an HMAC of the lower-cased company:username keyed by
 * the password, and that token goes out as the auth_token header with the login post. After
 * parsing, the token is copied into the response and both api_key and the token are stored in
 * DefaultHeaders; Deauthenticate sets them back to null.
 */
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Interfaces;
using FleetApp.Sdk.Parameters;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Implementations
{
    public class AuthenticationApi : BaseApi, IAuthenticationApi
    {
        private const string HeaderApiKey = "api_key";
        private const string HeaderAuthToken = "auth_token";

        public AuthenticationApi()
            : base(ApiConfig.Root)
        { }

        public async Task<AuthenticationDto> Authenticate(AuthenticationParams parameters)
        {
            var stringToken = CreateToken(parameters);
            
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("login"))
                .Method(HttpMethod.Post)
                .JsonContent(new { company = parameters.Company.ToLower(), username = parameters.Username.ToLower() })
                .AddHeader(HeaderAuthToken, stringToken);

            var response = await ExecuteAndParseToType<AuthenticationDto>(builder);

            response.AuthToken = stringToken;

            // Has to run after parsing, because it needs the ApiKey that the server returned.
            await Authenticate(response.ApiKey, stringToken);

            return response;
        }

        public string CreateToken(AuthenticationParams parameters)
        {
            // For company "Depot" and user "Driver1" the hashed text is "depot:driver1". The
            // password is only trimmed, not lower-cased, so its case changes the token.
            return Security.StringHash(string.Format("{0}:{1}", parameters.Company.ToLower(), parameters.Username.ToLower()), parameters.Password);
        }

        public async Task Deauthenticate()
        {
            DefaultHeaders[HeaderApiKey] = null;
            DefaultHeaders[HeaderAuthToken] = null;
        }

        public async Task Authenticate(string apiKey, string authToken)
        {
            DefaultHeaders[HeaderApiKey] = $"{apiKey}";
            DefaultHeaders[HeaderAuthToken] = $"{authToken}";
        }
    }
}
