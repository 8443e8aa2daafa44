/*
 * Declares asynchronous driving-book calls: fetch a list filtered by DrivingBookParams, or update
 * one entry and receive a DrivingBookDto.
 */
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Parameters;

namespace FleetApp.Sdk.Interfaces
{
    public interface IDrivingBookApi
    {
        Task<DrivingBookListDto> GetAll(DrivingBookParams drivingParams);

        Task<DrivingBookDto> UpdateDrivingBookItem(DrivingBookUpdateParams drivingParams);
    }
}
