/*
 * Outcome codes for login and password steps, with explicit and sparse values. A cast from an
 * unlisted number such as 106 still succeeds, giving a value with no member name.
 */
namespace Dalberex.Modules.Identity.Enums
{
    public enum SuccessCode
    {
        LoginSuccessfully = 0,
        PhoneNumberNotVerified = 101,
        ResetPasswordRequired = 102,
        ChangePasswordRequired = 103,
        AcceptTermsAndConditionRequired = 104,
        SendAdminSmsPasswordSuccessfully = 105,
        MaxNumberOfForgotPasswordSmsAllowed = 150,
        UpdateAppStoreVersionUsingLink = 160
    }
}
