/*
 * Shared position fields, with the Lat and Lon keys mapped onto Latitude and Longitude.
 */
using Newtonsoft.Json;
using System;

namespace FleetApp.Sdk.Dto.Objects
{
    public class BasePositionObject
    {
        [JsonProperty("Lat")]
        public double Latitude { get; set; }

        [JsonProperty("Lon")]
        public double Longitude { get; set; }

        public string TimeStamp { get; set; }

        /// <summary>
        /// Parses TimeStamp again on every read as year-month-day followed by 24-hour time; a null
        /// or differently shaped value throws instead of giving a default.
        /// </summary>
        public DateTime TimeAsDateTime
        {
            get
            {
                return DateTime.ParseExact(this.TimeStamp, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
