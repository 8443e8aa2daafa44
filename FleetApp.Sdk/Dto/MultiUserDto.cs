/*
 * Wrappers for the multi-user calls: each one reads the same MultiUserObject shape from its own
 * key, multi_device for search, multi_start for registering and multi_stop for ending a trip.
 */
using FleetApp.Sdk.Dto.Objects;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto
{
    public class MultiUserDto : BaseObject
    {
        [JsonProperty("multi_device")]
        public MultiUserObject MultiDevice { get; set; }
    }

    public class MultiUserRegisterDto : BaseObject
    {
        [JsonProperty("multi_start")]
        public MultiUserObject MultiStart { get; set; }
    }

    public class MultiUserEndTripDto : BaseObject
    {
        [JsonProperty("multi_stop")]
        public MultiUserObject MultiStop { get; set; }
    }
}
