/*
 * ID document kind: None 0 (default), Passport 1, NationalId 2, numbered differently from
 * IdentityTypes.
 */
namespace Dalberex.Common.Enums
{
    public enum NationalIdType
    {
        None = 0,
        Passport = 1,
        NationalId = 2,
    }
}
