/*
 * Radio group selection type; Default is 0, and MultiSelect is 1.
 */
namespace Dalberex.Common.Enums
{
    public enum RadioGroupType
    {
        Default,
        MultiSelect,
    }
}
