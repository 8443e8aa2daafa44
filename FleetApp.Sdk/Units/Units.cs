/*
 * Enumerations for unit states: four two-state switches and eight compass points.
 */
namespace FleetApp.Sdk.Units
{
    public enum Ignition
    {
        /// <summary>
        /// Off comes first in each switch enum, so it is the default value 0.
        /// </summary>
        Off,
        On
    }

    public enum EngineLightStatus
    {
        Off,
        On
    }

    public enum CargoLight
    {
        Off,
        On
    }

    public enum IgnitionAccLight
    {
        Off,
        On
    }

    public enum Compass
    {
        N,
        NE,
        E,
        SE,
        S,
        SW,
        W,
        NW
    }
}
