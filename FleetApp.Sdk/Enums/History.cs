/*
 * Codes are set explicitly and skip numbers such as 4, 6 and 9; casting a skipped number still
 * succeeds but gives an unnamed value.
 */
namespace FleetApp.Sdk.Enums
{
    public enum History
    {
        NormalLog = 1,
        Start = 2,
        Stop = 3,
        SOS = 5,
        Geofence = 8,
        ExternPowerLost = 10,
        ExternPowerRecover = 12,
        Checkpoint = 13,
        Input2Active = 16,
        Input2Deactive = 17,
        Input3Active = 18,
        Input3Deactive = 19,
        Input4Active = 20,
        Input4Deactive = 21
    }
}
