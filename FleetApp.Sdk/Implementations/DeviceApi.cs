/*
 * Fetches the device list with a GET on the Devices path under ApiConfig.Root and parses the body
 * into DeviceListDto.
 */
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Interfaces;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Implementations
{
    public class DeviceApi : BaseApi, IDeviceApi
    {
        public DeviceApi()
            : base(ApiConfig.Root)
        { }

        public async Task<DeviceListDto> GetDevices()
        {
            var builder = new RequestBuilder()
                .BaseUri(CombineUrl("Devices"))
                .Method(HttpMethod.Get);

            return await ExecuteAndParseToType<DeviceListDto>(builder);
        }
    }
}
