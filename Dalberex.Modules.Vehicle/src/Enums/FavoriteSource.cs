/*
 * Two sources numbered 1 and 2, so the default value 0 matches no member.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum FavoriteSource
    {
        FavoriteSource1 = 1,
        FavoriteSource2 = 2
    }
}
