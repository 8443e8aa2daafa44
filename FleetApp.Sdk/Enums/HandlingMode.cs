/*
 * Three modes numbered implicitly 0 to 2; Default is zero.
 */
namespace FleetApp.Sdk.Enums
{
    public enum HandlingMode
    {
        Default,
        Left,
        Right
    }
}
