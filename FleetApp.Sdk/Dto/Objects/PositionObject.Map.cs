/*
 * Adds map display fields to PositionObject; Speed and Satellites are nullable, so a missing value
 * stays null rather than 0.
 */
using Newtonsoft.Json;
using FleetApp.Sdk.Enums;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class PositionObject : BasePositionObject
    {
        public string Alias { get; set; }
        public ColorLookup Color { get; set; }
        public int Direction { get; set; }

        public int? Speed { get; set; }
        [JsonProperty("hist_flg")]
        public Flag HistoryFlag { get; set; }
        public int? Satellites { get; set; }
    }
}
