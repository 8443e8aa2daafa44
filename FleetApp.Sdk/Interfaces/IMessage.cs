using Newtonsoft.Json;

namespace FleetApp.Sdk.Interfaces
{
    /// <summary>
    /// Error payload; the JSON names below are case-specific and must match the service.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// String describing the error message
        /// </summary>
        [JsonProperty("Error_message")]
        string Message { get; set; }

        /// <summary>
        /// Int with the http request statuscode.
        /// </summary>
        [JsonProperty("Status_Code")]
        int StatusCode { get; set; }
    }
}
