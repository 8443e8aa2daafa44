/*
 * Multi-user trip state: the device, a position, and start and end timestamps kept as strings,
 * which StartDateTime and EndDateTime parse on demand.
 */
using Newtonsoft.Json;
using System;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class MultiUserObject
    {
        /// <summary>
        /// Parsed on each read with the invariant year-month-day 24-hour pattern; despite the
        /// nullable type, a null EndTimestamp throws rather than returning null.
        /// </summary>
        public DateTime? EndDateTime {
            get
            {
                return DateTime.ParseExact(EndTimestamp, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [JsonProperty("devicedata")]
        public DeviceObject Device { get; set; }

        public string EndTimestamp { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        /// <summary>
        /// Binds only to the key spelled exactly as written here; any other spelling would leave
        /// Longitude at 0.
        /// </summary>
        [JsonProperty("longtitude")]
        public double Longitude { get; set; }

        public DateTime? StartDateTime
        {
            get
            {
                return DateTime.ParseExact(StartTimestamp, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string StartTimestamp { get; set; }

        public int Verification { get; set; }
    }
}
