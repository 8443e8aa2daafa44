/*
 * One trip record from the driving log. Properties without an attribute bind to JSON keys of the
 * same name, and speed, distance and times stay the strings the server sent.
 */
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class DrivingBookObject
    {
        /// <summary>
        /// The JSON key City binds to VehicleModel, so renaming the key would leave this property
        /// empty.
        /// </summary>
        [JsonProperty("City")]
        public string VehicleModel { get; set; }

        public double From_latitude { get; set; }
        public double From_longitude { get; set; }
        public string Rec_id { get; set; }

        public string Start_time { get; set; }

        public string Speed { get; set; }

        public double Stop_latitude { get; set; }

        public double Stop_longitude { get; set; }

        public string Stop_time { get; set; }

        public string To_address { get; set; }

        public string Total_distance { get; set; }
        public string Total_time { get; set; }

        public string Trip_note { get; set; }

        public string Trip_type { get; set; }
    }
}
