/*
 * Reads and edits driving log records on the DriversLog path. GetAll sends a GET filtered by
 * DrivingBookParams, and UpdateDrivingBookItem posts a JSON body that names one record and its new
 * note and type.
 */
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Interfaces;
using FleetApp.Sdk.Parameters;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Implementations
{
    public class DrivingBookApi : BaseApi, IDrivingBookApi
    {
        public DrivingBookApi()
            : base(ApiConfig.Root)
        { }

        public async Task<DrivingBookListDto> GetAll(DrivingBookParams drivingParams)
        {
            // This is a GET, so the module and time window go through AddHeadersFromParams instead
            // of a body.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("DriversLog"))
                .Method(HttpMethod.Get)
                .AddHeadersFromParams(drivingParams);

            return await ExecuteAndParseToType<DrivingBookListDto>(builder);
        }

        public async Task<DrivingBookDto> UpdateDrivingBookItem(DrivingBookUpdateParams drivingParams)
        {
            // Only these three fields are sent. The keys come from the anonymous object's names,
            // not from the JsonProperty names on DrivingBookUpdateParams.
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("DriversLog"))
                .Method(HttpMethod.Post)
                .JsonContent(new
                {
                    rec_id = drivingParams.RecId,
                    trip_note = drivingParams.TripNote,
                    trip_type = drivingParams.TripType
                });

            return await ExecuteAndParseToType<DrivingBookDto>(builder);
        }
    }
}
