/*
 * Common response envelope: the server's Error_message and Status_Code keys map onto IMessage's
 * Message and StatusCode.
 */
using FleetApp.Sdk.Interfaces;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto.Objects
{
    public class BaseObject : IMessage
    {
        [JsonProperty("Error_message")]
        public string Message { get; set; }

        [JsonProperty("Status_Code")]
        public int StatusCode { get; set; }
    }
}
