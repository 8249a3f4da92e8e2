/*
 * End-to-end scenarios for app entry: launch with or without a stored session, onboarding, guest
 * browsing, sign-up, password login, forgotten password, logout, role switching, language change
 * and the version check. Each test calls Start with a user kind and optional seeded answers and
 * drives the app through Phone. It then waits for screen text with See and for backend requests
 * with Sent, and either one fails the test once its wait runs out. The Jobs collection keeps these
 * tests serial, because they share the backend port and app-wide static state.
 */
using System.IO;
using System.Threading;
using Core.FE.XAM.Managers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    [Collection(JobsCollection.Name)]
    public sealed class EntryJobTests : JobTest
    {
        [Fact]
        public void a_live_session_opens_the_role_home_and_refreshes_the_profile()
        {
            // A stored driver session skips onboarding and the landing page and opens the role
            // home directly.
            Start(Driver);

            See("Trips non caps", "BrowseVehicleListPage");
            // The userId in the query comes from the sub claim of the stored token.
            Assert.Contains("userId=u-1001", Sent("GET", "identity/driver_profile").Path);
            // A bare Sent call works as an assertion: it throws if the request is not seen within
            // ten seconds.
            Sent("GET", "identity/get_extra_info");
        }

        [Fact]
        public void a_first_launch_shows_onboarding_and_leads_to_login()
        {
            // With no user, no preferences are written, so the app sees a first launch.
            Start();

            See("OnBoardingPage");
            // Slides are advanced until a Login button shows on the screen, capped at six taps so
            // the loop cannot run forever.
            for (var slide = 0; slide < 6 && !Phone.Screen().Contains("button \"Login\""); slide++)
            {
                Phone.Tap("Next");
            }

            Phone.Tap("GoToLoginButton");
            See("LoginPage");
        }

        [Fact]
        public void a_guest_browses_without_an_account()
        {
            // A guest has preferences marking onboarding as done, but no UserId and no session.
            Start(Guest);

            See("LandingPage");
            Phone.Tap("gray_close_icon");
            See("Trips non caps", "BrowseVehicleListPage");
            // Without a session the driver profile must never be requested; matching by prefix
            // ignores any query string.
            Assert.DoesNotContain(Server.Requests, r => r.Path.StartsWith("/api/identity/driver_profile"));
        }

        [Fact]
        public void signing_up_registers_the_user_and_logs_in()
        {
            Start(Guest);
            Phone.Tap("GoToRegistrationButton");
            See("ContinueSignUpInfoPage");

            Phone.Type("FirstNameEntry", "Sam1");
            // A digit in the first name must raise the letters-only message before the field is
            // corrected below.
            See("First name must contain letters only");
            Phone.Type("PhoneNumberEntry", "1000000001");
            Phone.Type("FirstNameEntry", "Sam");
            Phone.Type("LastNameEntry", "Tester");
            Phone.Type("PasswordEntry", "Secret123!");
            Phone.Type("PasswordRetypeEntry", "Secret123!");
            Phone.Type("ReferralCodeEntry", "FRIEND1");
            Phone.Tap("UserRoleEntry");
            Phone.Tap("Drarino");
            Phone.Tap("SelectButton");
            Phone.Tap("TermsCheckBox");
            Phone.Tap("SignUpButton");

            // The register body must carry the referral code and the number as typed, and a login
            // request must follow it.
            var register = Sent("POST", "identity/register/v2");
            Assert.Contains("FRIEND1", register.Body);
            Assert.Contains("1000000001", register.Body);
            Sent("POST", "identity/login");
        }

        [Fact]
        public void logging_in_with_a_password_opens_the_driver_home()
        {
            Start(Guest);
            Phone.Tap("GoToLoginButton");
            See("LoginPage");

            Phone.Type("UsernameEntry", "1000000001");
            Phone.Type("PasswordEntry", "Secret123!");
            Phone.Tap("LoginButton");

            See("Trips non caps");
            var login = Sent("POST", "identity/login");
            Assert.Contains("Secret123!", login.Body);
            // The login body must also contain the text xamarin.
            Assert.Contains("xamarin", login.Body);
            Sent("GET", "identity/driver_profile");
        }

        [Fact]
        public void forgot_password_asks_the_server_for_a_temporary_password()
        {
            // forgot_password is seeded with the Ok envelope, so the app receives a success
            // answer.
            Start(Guest, ("POST identity/forgot_password", Ok));
            Phone.Tap("GoToLoginButton");
            Phone.Tap("ForgotPasswordButton");

            Phone.Type("Mobile number", "1000000001");
            Phone.Tap("AgreeToSendForgotPasswordButton");

            Assert.Contains("1000000001", Sent("POST", "identity/forgot_password").Body);
            See("EnterTempPasswordPage");
        }

        [Fact]
        public void logging_out_returns_to_the_landing_page()
        {
            Start(Driver);
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("LogoutButton");
            Phone.Answer("Logout");

            See("LandingPage");
            // After logout the secure storage file must hold no Token text, meaning the stored
            // session is gone.
            Assert.DoesNotContain("Token", File.ReadAllText(Path.Combine(Phone.DataDirectory, "securestorage.json")));
        }

        [Fact]
        public void a_driver_switching_to_owner_asks_the_server_and_logs_in_again()
        {
            // switch_role is seeded to succeed; the app must request CarOwner and return to the
            // login page with the phone number kept.
            Start(Driver, ("GET identity/switch_role", Ok));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("SwitchAccountButton");
            Phone.Answer("Ok");

            Assert.Contains("NewRole=CarOwner", Sent("GET", "identity/switch_role").Path);
            See("LoginPage", "UsernameEntry = \"1000000001\"");
        }

        [Fact]
        public void choosing_arabic_shows_the_onboarding_and_more_pages_in_arabic_and_english_brings_them_back()
        {
            Start();
            See("OnBoardingPage", "Intro title 1");

            // Tapping the Arabic label opens a language choice answered with the same label; the
            // choice must be saved in preferences.json as "ar".
            Phone.Tap("العربية");
            Phone.Answer("العربية");
            See("عنوان المقدمة 1", "التالي");
            Assert.Contains("\"ar\"", File.ReadAllText(Path.Combine(Phone.DataDirectory, "preferences.json")));

            Phone.Tap("gray_close_icon");
            Phone.Tap("المزيد");
            See("DriverMorePage \"المزيد\"", "السيارات المفضلة", "تغيير اللغة");
            // The More page must lay out right to left under Arabic; the flow direction is read
            // through IVisualElementController, where EffectiveFlowDirection is exposed.
            Assert.True(((IVisualElementController)Phone.CurrentPage).EffectiveFlowDirection.IsRightToLeft());

            Phone.Tap("تغيير اللغة");
            Phone.Answer("English");
            Phone.Tap("More non caps");
            See("Favorite vehicles", "Change language");
            // Switching back to English must restore English labels and left-to-right flow.
            Assert.False(((IVisualElementController)Phone.CurrentPage).EffectiveFlowDirection.IsRightToLeft());
        }

        [Fact]
        public void an_install_of_the_latest_version_is_not_asked_to_update()
        {
            StateManager.Instance.DeleteItem("ApplicationVersionIsChecked");
            // The answer says IsLatest false, but its LatestVersionNumber equals the running app
            // version.
            Start(Driver, Answer("POST identity/version/check_application_version", new { IsLatest = false, ForceUpdate = false, LatestVersionNumber = AppInfo.VersionString }));

            See("Trips non caps");
            Sent("POST", "identity/version/check_application_version");
            // SpinUntil returns false when two seconds pass with no dialog, and that is the
            // expected outcome: no update prompt.
            Assert.False(SpinWait.SpinUntil(() => Phone.Dialogs.Count > 0, 2000));
        }
    }
}
