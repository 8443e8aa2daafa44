/*
 * Position responses: PositionDto maps the same Error_message and Status_Code keys as BaseObject
 * plus a single Last_Log record, while both list types override ListResult.Positions, each from
 * its own key.
 */
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FleetApp.Sdk.Dto
{
    public class PositionDto : IMessage
    {
        [JsonProperty("Error_message")]
        public string Message { get; set; }

        [JsonProperty("Status_Code")]
        public int StatusCode { get; set; }

        [JsonProperty("Last_Log")]
        public PositionObject PositionObject { get; set; }
    }

    public class PositionListDto : ListResult
    {
        /// <summary>
        /// Starts as an empty list, so a response that lacks last_log_all yields no positions
        /// instead of null.
        /// </summary>
        [JsonProperty("last_log_all")]
        public override IList<PositionObject> Positions { get; set; } = new List<PositionObject>();
    }

    public class HistoryListDto : ListResult
    {
        [JsonProperty("History")]
        public override IList<PositionObject> Positions { get; set; } = new List<PositionObject>();
    }
}
