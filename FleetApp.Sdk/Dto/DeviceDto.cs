/*
 * Device responses: a single device arrives under the multi_device key and a list under Devices,
 * and both carry BaseObject's status fields.
 */
using FleetApp.Sdk.Dto.Objects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FleetApp.Sdk.Dto
{
    public class DeviceDto : BaseObject
    {
        [JsonProperty("multi_device")]
        public DeviceObject Device { get; set; }
    }

    public class DeviceListDto : BaseObject
    {
        public IEnumerable<DeviceObject> Devices { get; set; }
    }
}
