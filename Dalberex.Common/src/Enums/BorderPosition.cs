/*
 * Where a border is drawn; Bottom is 0 and therefore the default.
 */
namespace Dalberex.Common.Enums
{
    public enum BorderPosition
    {
        Bottom,
        Top
    }
}
