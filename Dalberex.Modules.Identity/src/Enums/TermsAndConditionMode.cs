/*
 * Marks whether terms and conditions were reached from landing or login.
 */
namespace Dalberex.Modules.Identity.Enums
{
    public enum TermsAndConditionMode
    {
        None = 0,
        FromLanding = 1 << 0,
        FromLogin = 1 << 1,
    }
}
