/*
 * Navigation route names and parameter keys; nameof makes each value equal its member name, so
 * renaming a member changes the string it carries.
 */
namespace Dalberex.Common.Resources
{
    public static class Constants
    {
        public static class Navigation
        {
            /// <summary>
            /// These three route names match the popup page classes of the same names.
            /// </summary>
            public const string AlertPopup = nameof(AlertPopup);
            public const string DialogBox = nameof(DialogBox);
            public const string CloseablePopup = nameof(CloseablePopup);
            public const string AllPastInvitesPopup = nameof(AllPastInvitesPopup);
            public const string RedeemReferralPopupScreen = nameof(RedeemReferralPopupScreen);
            /// <summary>
            /// Keys that MessagePopupViewModel reads when a popup opens, so caller and popup must
            /// use these same constants.
            /// </summary>
            public const string Title = nameof(Title);
            public const string Message = nameof(Message);
            public const string PrimaryButtonText = nameof(PrimaryButtonText);
            public const string SecondaryButtonText = nameof(SecondaryButtonText);
            public const string PrimaryCommand = nameof(PrimaryCommand);
            public const string SecondaryCommand = nameof(SecondaryCommand);
        }
    }
}
