/*
 * Image layout choices, numbered 0 to 2; None is the default value.
 */
namespace Dalberex.Common.Enums
{
    public enum ImageLayout
    {
        None,
        BoxImage,
        EntryImage,
    }
}
