/*
 * Selects one module and a time window for the position calls, using the same JSON names as
 * DrivingBookParams.
 */
using Newtonsoft.Json;

namespace FleetApp.Sdk.Parameters
{
    public class PositionParams
    {
        [JsonProperty("modul_id")]
        public long ModuleId { get; set; }

        [JsonProperty("start_timestamp")]
        public string From { get; set; }

        [JsonProperty("stop_timestamp")]
        public string To { get; set; }
    }
}
