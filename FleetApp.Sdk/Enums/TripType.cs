/*
 * Values start at 1, so an unset TripType property holds an unnamed 0.
 */
namespace FleetApp.Sdk.Enums
{
    public enum TripType
    {
        Private = 1,
        Company = 2,
        Other = 3
    }
}
