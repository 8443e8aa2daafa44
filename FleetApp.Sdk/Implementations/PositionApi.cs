/*
 * Reads positions from three paths under ApiConfig.Root: Last_Log_All for the latest report of
 * every module, Last_Log for one module, and History for a module's reports over time, the last
 * two filtered by PositionParams.
 */
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Interfaces;
using FleetApp.Sdk.Parameters;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Implementations
{
    public class PositionApi : BaseApi, IPositionApi
    {
        public PositionApi()
            : base(ApiConfig.Root)
        { }

        public async Task<PositionListDto> GetAll()
        {
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("Last_Log_All"))
                .Method(HttpMethod.Get);

            return await ExecuteAndParseToType<PositionListDto>(builder);
        }

        public async Task<PositionDto> Get(PositionParams p)
        {
            // The module and time window go through AddHeadersFromParams; the single report comes
            // back under Last_Log.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("Last_Log"))
                .Method(HttpMethod.Get)
                .AddHeadersFromParams(p);

            return await ExecuteAndParseToType<PositionDto>(builder);
        }

        public async Task<HistoryListDto> GetHistory(PositionParams p)
        {
            // Takes the same PositionParams as Get, but the response holds a list under the
            // History key.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("History"))
                .Method(HttpMethod.Get)
                .AddHeadersFromParams(p);

            return await ExecuteAndParseToType<HistoryListDto>(builder);
        }
    }
}
