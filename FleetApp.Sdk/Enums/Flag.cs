/*
 * Values for a position's hist_flg; the default 0 matches no member.
 */
namespace FleetApp.Sdk.Enums
{
    public enum Flag
    {
        C = 1,
        LV = 2
    }
}
