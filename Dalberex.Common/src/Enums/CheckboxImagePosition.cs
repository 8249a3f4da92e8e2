/*
 * Side of a checkbox image; Start is 0 and therefore the default.
 */
namespace Dalberex.Common.Enums
{
    public enum CheckboxImagePosition
    {
        Start,
        End
    }
}
