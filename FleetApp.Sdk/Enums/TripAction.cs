/*
 * Idle is 0, so an unset DrivingBookObject.Type reads as Idle.
 */
namespace FleetApp.Sdk.Enums
{
    public enum TripAction
    {
        Idle = 0,
        Start = 1,
        Stop = 2
    }
}
