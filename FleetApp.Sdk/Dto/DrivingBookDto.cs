/*
 * Driving log responses: both types read the Driverslog key, as a single record for the update
 * call and as a list for GetAll.
 */
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FleetApp.Sdk.Dto
{
    public class DrivingBookDto : IMessage
    {
        [JsonProperty("Driverslog")]
        public DrivingBookObject DrivingBookObject { get; set; }

        /// <summary>
        /// Unlike BaseObject, Message and StatusCode here have no JSON names, so they bind to keys
        /// matching the property names.
        /// </summary>
        public string Message { get; set; }

        public int StatusCode { get; set; }
    }

    public class DrivingBookListDto : BaseObject
    {
        [JsonProperty("Driverslog")]
        public IList<DrivingBookObject> DriversLogList { get; set; }
    }
}
