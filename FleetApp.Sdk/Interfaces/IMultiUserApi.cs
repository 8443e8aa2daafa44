/*
 * Declares asynchronous multi-user trip calls to find a device, register a trip and end one, each
 * with its own parameter and DTO type.
 */
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Parameters;

namespace FleetApp.Sdk.Interfaces
{
    public interface IMultiUserApi
    {
        Task<MultiUserDto> GetDevice(SearchParams parameter);
        Task<MultiUserRegisterDto> RegisterTrip(RegisterParams registerParams);
        Task<MultiUserEndTripDto> EndTrip(EndParams endParams);
    }
}
