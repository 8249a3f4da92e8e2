/*
 * Marks which screen opened the change-password page, as single-bit values.
 */
namespace Dalberex.Modules.Identity.Enums
{
    public enum ChangePasswordPageMode
    {
        None = 0,
        FromLogin = 1 << 1,
        FromAccountSetting = 1 << 2,
    }
}
