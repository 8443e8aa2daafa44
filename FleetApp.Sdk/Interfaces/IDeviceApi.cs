/*
 * Declares one asynchronous call that returns the device list and takes no parameters.
 */
using System.Threading.Tasks;
using FleetApp.Sdk.Dto;

namespace FleetApp.Sdk.Interfaces
{
    public interface IDeviceApi
    {
        Task<DeviceListDto> GetDevices();
    }
}
