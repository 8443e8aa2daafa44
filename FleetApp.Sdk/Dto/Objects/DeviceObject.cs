/*
 * One tracked device as the server describes it, identified by Modul_id, with its color mapped
 * onto ColorLookup.
 */
using FleetApp.Sdk.Enums;
using Newtonsoft.Json;
using System;

namespace FleetApp.Sdk.Dto.Objects
{
    public class DeviceObject
    {
        public string Alias { get; set; }

        [JsonProperty("Color")]
        public ColorLookup DeviceColor { get; set; }

        [JsonProperty("Modul_id")]
        public long ModuleId { get; set; }

        public string TimeStamp { get; set; }

        /// <summary>
        /// The return type is nullable, but ParseExact never yields null here: a null or
        /// misformatted TimeStamp throws.
        /// </summary>
        public DateTime? ToDateTime()
        {
            return DateTime.ParseExact(TimeStamp, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
