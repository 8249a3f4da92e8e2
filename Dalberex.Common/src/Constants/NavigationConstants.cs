/*
 * Navigation page names and a state key, kept as string constants. Each constant equals its own
 * identifier through nameof, so renaming a constant changes the string it yields as well.
 */
namespace Dalberex.Common.Constants
{
    public static class NavigationConstants
    {
        public const string NavigationPage = nameof(NavigationPage);
        public const string Dalberex_OnBoardingPage = nameof(Dalberex_OnBoardingPage);
        public const string Dalberex_LandingPage = nameof(Dalberex_LandingPage);
        public const string Dalberex_DriverHome = nameof(Dalberex_DriverHome);
        public const string Identity_Login = nameof(Identity_Login);
        public const string Identity_ContinueSignUpPage = nameof(Identity_ContinueSignUpPage);
        public const string Vehicle_MessageUs = nameof(Vehicle_MessageUs);
    }

    public static class StateConstants
    {
        public static class HelpCenter
        {
            /// <summary>
            /// The nested classes only group the key by area; its value is just "CategoryCode".
            /// </summary>
            public const string CategoryCode = nameof(CategoryCode);
        }
    }
}
