/*
 * Two month styles, implicitly 0 and 1; MonthAsLetters is the default.
 */
namespace FleetApp.Sdk.Enums
{
    public enum DateFormat
    {
        MonthAsLetters,
        MonthAsNumbers
    }
}
