/*
 * One position report. It extends BasePositionObject with the address, sensor readings, and lamp
 * and ignition states, mapping server key names onto typed properties and enums.
 */
using FleetApp.Sdk.Enums;
using FleetApp.Sdk.Units;
using Newtonsoft.Json;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class PositionObject : BasePositionObject
    {
        public string Address { get; set; }

        [JsonProperty("Altitude")]
        public int AltitudeMeters { get; set; }

        [JsonProperty("Battery")]
        public int BatteryPercent { get; set; }

        public int ModulId { get; set; }

        [JsonProperty("Odometer")]
        public int OdometerMeters { get; set; }

        /// <summary>
        /// A null Speed reads as 0, and setting this property writes straight through to Speed.
        /// </summary>
        public int SpeedKmPerHour { get { return Speed ?? 0; } set { Speed = value; } }

        [JsonProperty("IgnitionStatus")]
        public Ignition Ignition { get; set; }

        /// <summary>
        /// Nullable, so a missing or null key stays null instead of falling back to the enum's
        /// default value.
        /// </summary>
        [JsonProperty("IsEngineWarningLightOn")]
        public EngineLightStatus? EngineLightStatus { get; set; }

        [JsonProperty("CargoLightStatus")]
        public CargoLight? CargoLight { get; set; }

        [JsonProperty("IgnitionAccLightStatus")]
        public IgnitionAccLight? IgnitionAccLight { get; set; }

        [JsonProperty("Heading")]
        public Compass Compass { get; set; }

        /// <summary>
        /// True only for a speed above 0, so a null Speed counts as stopped.
        /// </summary>
        public bool IsMoving
        {
            get { return SpeedKmPerHour > 0; }
        }

        public string DeviceAlias { get; set; }

        public ColorLookup? DeviceColor { get; set; }
    }
}
