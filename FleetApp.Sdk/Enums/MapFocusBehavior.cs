/*
 * Values are fixed explicitly at 0 to 2; FirstDevice is the default.
 */
namespace FleetApp.Sdk.Enums
{
    public enum MapFocusBehavior
    {
        FirstDevice = 0,
        LastDevice = 1,
        AllDevices = 2
    }
}
