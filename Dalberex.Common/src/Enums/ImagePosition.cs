/*
 * Image side, numbered 0 to 2; None is the default, and members keep their lower-case prefix.
 */
namespace Dalberex.Common.Enums
{
    public enum ImagePosition
    {
        None,
        isLeft,
        isRight,
    }
}
