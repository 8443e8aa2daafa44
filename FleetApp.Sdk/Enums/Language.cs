/*
 * Two language members by declaration order: En is 0 and the default, Da is 1.
 */
namespace FleetApp.Sdk.Enums
{
    public enum Language
    {
        En,
        Da
    }
}
