/*
 * Declares asynchronous sign-in and sign-out calls, plus a synchronous CreateToken that returns a
 * token string from the same AuthenticationParams.
 */
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Parameters;

namespace FleetApp.Sdk.Interfaces
{
    public interface IAuthenticationApi
    {
        Task<AuthenticationDto> Authenticate(AuthenticationParams parameters);
        string CreateToken(AuthenticationParams parameters);
        Task Deauthenticate();
        Task Authenticate(string apiKey, string authToken);
    }
}
