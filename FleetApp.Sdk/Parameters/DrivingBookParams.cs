/*
 * Inputs for the driving log calls. The JsonProperty names give the snake_case field names for the
 * module id, the time window and, for updates, the record id with its trip type and note.
 */
using Newtonsoft.Json;

namespace FleetApp.Sdk.Parameters
{
    public class DrivingBookParams
    {
        [JsonProperty("modul_id")]
        public long ModuleId { get; set; }

        [JsonProperty("start_timestamp")]
        public string From { get; set; }

        [JsonProperty("stop_timestamp")]
        public string To { get; set; }
    }

    public class DrivingBookUpdateParams
    {
        [JsonProperty("rec_id")]
        public int RecId { get; set; }

        [JsonProperty("trip_type")]
        public string TripType { get; set; }

        [JsonProperty("trip_note")]
        public string TripNote { get; set; }
    }
}
