/*
 * Declares asynchronous position queries: all positions without parameters, or one position and a
 * history list chosen by PositionParams.
 */
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Parameters;

namespace FleetApp.Sdk.Interfaces
{
    public interface IPositionApi
    {
        Task<PositionListDto> GetAll();

        Task<PositionDto> Get(PositionParams p);

        Task<HistoryListDto> GetHistory(PositionParams p);
    }
}
