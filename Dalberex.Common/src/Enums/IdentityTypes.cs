/*
 * Identity document kinds; NationalId is 0 here but 2 in NationalIdType.
 */
namespace Dalberex.Common.Enums
{
    public enum IdentityTypes
    {
        NationalId = 0,
        Passport = 1
    }
}
