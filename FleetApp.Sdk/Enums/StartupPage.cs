/*
 * Four pages numbered 0 to 3 by order; Default is zero.
 */
namespace FleetApp.Sdk.Enums
{
    public enum StartupPage
    {
        Default,
        History,
        Position,
        DriversLog
    }
}
