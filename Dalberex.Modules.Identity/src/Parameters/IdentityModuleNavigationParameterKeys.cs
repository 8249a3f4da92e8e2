/*
 * A navigation parameter key; nameof makes its value the string "UserCountry".
 */
namespace Dalberex.Modules.Identity.Parameters
{
    public static class IdentityModuleNavigationParameterKeys
    {
        public const string UserCountry = nameof(UserCountry);
    }
}
