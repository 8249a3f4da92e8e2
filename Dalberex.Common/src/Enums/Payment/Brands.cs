/*
 * Card brands; UnDefined is 0, so an unset Brands value reads as UnDefined.
 */
namespace Dalberex.Common.Enums.Payment
{
    public enum Brands
    {
        UnDefined = 0,
        VisaCard = 1,
        MasterCard = 2
    }
}
