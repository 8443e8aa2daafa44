/*
 * Adds trip fields to MultiUserObject; both timestamps stay raw strings, and ModuleId is nullable,
 * so a missing or null modul_id gives null.
 */
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class MultiUserObject
    {
        public string Alias { get; set; }

        [JsonProperty("modul_id")]
        public long? ModuleId { get; set; }

        [JsonProperty("start_timestamp")]
        public string StartTimeStamp { get; set; }

        [JsonProperty("stop_timestamp")]
        public string StopTimeStamp { get; set; }

    }
}
