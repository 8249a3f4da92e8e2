/*
 * Radio group colour themes; Grayscale is 0 and therefore the default.
 */
namespace Dalberex.Common.Enums
{
    public enum RadioGroupTheme
    {
        Grayscale,
        Colored,
    }
}
