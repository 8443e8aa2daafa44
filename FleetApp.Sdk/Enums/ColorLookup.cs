/*
 * Values are implicit by declaration order, Red 0 to Grey 13; reordering changes them.
 */
namespace FleetApp.Sdk.Enums
{
    public enum ColorLookup
    {
        Red,
        Green,
        Blue,
        Yellow,
        Brown,
        Pink,
        DarkGreen,
        Orange,
        Black,
        Cyan,
        Purple,
        Blueish,
        Greenish,
        Grey
    }
}
