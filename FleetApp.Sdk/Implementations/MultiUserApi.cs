/*
 * Runs the multi-user trip flow against three paths. GetDevice looks up a device by search text
 * with a GET on multi_search_device, RegisterTrip posts the module, alias and start date to
 * multi_start, and EndTrip posts the closing details to multi_stop. Each result is parsed into its
 * own DTO.
 */
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Interfaces;
using FleetApp.Sdk.Parameters;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Implementations
{
    public class MultiUserApi : BaseApi, IMultiUserApi
    {
        public MultiUserApi()
            : base(ApiConfig.Root)
        { }

        public async Task<MultiUserDto> GetDevice(SearchParams parameter)
        {
            // The search text goes through AddHeadersFromParams because a GET carries no body.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("multi_search_device"))
                .Method(HttpMethod.Get)
                .AddHeadersFromParams(parameter);

            return await ExecuteAndParseToType<MultiUserDto>(builder);
        }

        public async Task<MultiUserRegisterDto> RegisterTrip(RegisterParams registerParams)
        {
            // start_date is sent as the caller's string, unchanged; the response comes back under
            // multi_start.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("multi_start"))
                .Method(HttpMethod.Post)
                .JsonContent(new
                {
                    modul_id = registerParams.ModuleId,
                    alias = registerParams.Alias,
                    start_date = registerParams.StartDate
                });

            return await ExecuteAndParseToType<MultiUserRegisterDto>(builder);
        }

        public async Task<MultiUserEndTripDto> EndTrip(EndParams endParams)
        {
            // The JSON keys are spelled out in this anonymous object, so renaming EndParams
            // properties does not change what is sent.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("multi_stop"))
                .Method(HttpMethod.Post)
                .JsonContent(new
                {
                    modul_id = endParams.ModuleId,
                    start_timestamp = endParams.StartTimestamp,
                    stop_timestamp = endParams.StopTimestamp,
                    note = endParams.Note,
                    date = endParams.Date,
                    liter = endParams.Liter,
                    price = endParams.Price
                });

            return await ExecuteAndParseToType<MultiUserEndTripDto>(builder);
        }
    }
}
