/*
 * Module, alias and start date that MultiUserApi.RegisterTrip posts to start a trip.
 */
using Newtonsoft.Json;

namespace FleetApp.Sdk.Parameters
{
    public class RegisterParams
    {
        [JsonProperty("modul_id")]
        public long ModuleId { get; set; }

        public string Alias { get; set; }

        public string StartDate { get; set; }
    }
}
