/*
 * Registers the Identity module's pages, popups and one region with Prism's container so that each
 * can be reached by a string navigation key. RegisterTypes pairs each view with its view model
 * under a literal key. Callers must match the keys exactly, including the ones that differ from
 * their class names.
 */
namespace Dalberex.Modules.Identity
{
	using Dalberex.Modules.Identity.ViewModels;
	using Dalberex.Modules.Identity.ViewModels.Login;
	using Dalberex.Modules.Identity.ViewModels.Profile;
	using Dalberex.Modules.Identity.ViewModels.Profile.Regions;
	using Dalberex.Modules.Identity.ViewModels.SignUp;
	using Dalberex.Modules.Identity.Views;
	using Dalberex.Modules.Identity.Views.Login;
	using Dalberex.Modules.Identity.Views.Login.Popups;
	using Dalberex.Modules.Identity.Views.Profile;
	using Dalberex.Modules.Identity.Views.Profile.Regions;
	using Dalberex.Modules.Identity.Views.Signup;

    using global::Core.FE.XAM.Modules;

	using Prism.Ioc;

    public sealed class IdentityModule : BaseModule
	{
        /// <summary>
        /// This is a settable static name for the module, but the navigation keys below are
        /// literals and do not change if this value is reassigned.
        /// </summary>
        public static string ModuleName { get; set; } = "Identity";

		/// <summary>
		/// Each registration binds a view type to a view model type under one key, so navigating to
		/// that key creates the view and connects it to its paired view model.
		/// </summary>
		public override void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// This key uses the "Dalberex_" prefix rather than "Identity_", so callers must use it
			// as written.
			containerRegistry.RegisterForNavigation<WebViewTest, WebViewTestViewModel>(
				"Dalberex_WebView");
			containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>(
				"Identity_Login");
			containerRegistry.RegisterForNavigation<SimpleSignUpPage, SimpleSignUpPageViewModel>(
				"Identity_SimpleSignUp");
			// Unlike most keys here, this one keeps the "Page" suffix.
			containerRegistry.RegisterForNavigation<ContinueSignUpInfoPage, ContinueSignUpInfoPageViewModel>(
				"Identity_ContinueSignUpPage");
			containerRegistry.RegisterForNavigation<VerifyPhonePage, VerifyPhonePageViewModel>(
				"Identity_VerifyPhone");
			containerRegistry.RegisterForNavigation<GetApprovedPage, GetApprovedPageViewModel>(
				"Identity_GetApproved");
			containerRegistry.RegisterForNavigation<ImageAndEmailPage, ImageAndEmailPageViewModel>(
				"Identity_ImageAndEmail");
			containerRegistry.RegisterForNavigation<VerifyAccountPage, VerifyAccountPageViewModel>(
				"Identity_VerifyAccount");
			containerRegistry.RegisterForNavigation<DrivingLicensePage, DrivingLicensePageViewModel>(
				"Identity_DrivingLicense");
			containerRegistry.RegisterForNavigation<VerificationThankYouPage, VerificationThankYouPageViewModel>(
				"Identity_VerificationThankYou");
			// From here the keys are shortened forms: DriverExtraInfoPage is reached as
			// "Identity_ExtraInfo", and the marital and profession pages are reached as
			// "Identity_Marital" and "Identity_Profession".
			containerRegistry.RegisterForNavigation<DriverExtraInfoPage, DriverExtraInfoPageViewModel>(
				"Identity_ExtraInfo");
			containerRegistry.RegisterForNavigation<AddEditMaritalStatusPage, AddEditMaritalStatusPageViewModel>(
				"Identity_Marital");
			containerRegistry.RegisterForNavigation<AddEditProfessionStatusPage, AddEditProfessionStatusPageViewModel>(
				"Identity_Profession");
			containerRegistry.RegisterForNavigation<DriverProfilePage, DriverProfilePageViewModel>(
				"Identity_DriverProfile");
			containerRegistry.RegisterForNavigation<CarOwnerProfilePage, CarOwnerProfilePageViewModel>(
				"Identity_CarOwnerProfile");
			containerRegistry.RegisterForNavigation<DriverViewSelfPage, DriverViewSelfPageViewModel>(
				"Identity_DriverViewSelf");
			containerRegistry.RegisterForNavigation<OwnerViewSelfPage, OwnerViewSelfPageViewModel>(
				"Identity_OwnerViewSelf");
			// AddingCreditCardPage is registered under "Identity_CreditCardMethod", a key not
			// taken from the class name.
			containerRegistry.RegisterForNavigation<AddingCreditCardPage, AddingCreditCardPageViewModel>(
				"Identity_CreditCardMethod");
			containerRegistry.RegisterForNavigation<EnterTempPasswordPage, EnterTempPasswordPageViewModel>(
				"Identity_EnterTempPassword");
			containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>(
				"Identity_ChangePassword");
			containerRegistry.RegisterForNavigation<ContactUsPage, ContactUsPageViewModel>(
				"Identity_ContactUsPage");
			containerRegistry.RegisterForNavigation<ContactLinksPage, ContactLinksPageViewModel>(
				"Identity_ContactLinks");
			// The popup views go through the same page navigation registration, so they are opened
			// by key in the same way as the pages above.
			containerRegistry.RegisterForNavigation<SelectUserRolePopUp, SelectUserRolePopUpViewModel>(
				"Identity_SelectUserRolePopUp");
			containerRegistry.RegisterForNavigation<SelectUserRoleForSignUpPopUp, SelectUserRoleForSignUpPopUpViewModel>(
				"Identity_SelectUserRoleForSignUpPopUp");
			containerRegistry.RegisterForNavigation<SendForgotPasswordPopUp, SendForgotPasswordPopUpViewModel>(
				"Identity_SendForgotPasswordPopUp");
			containerRegistry.RegisterForNavigation<SelectCountryPopUp, SelectCountryPopUpViewModel>(
				"Identity_SelectCountryPopUp");

			// This view is registered for region navigation rather than page navigation, so its
			// key fills a region inside a page instead of being pushed as a page.
			containerRegistry.RegisterForRegionNavigation<SetUserRoleRegion, SetUserRoleRegionViewModel>(
				"Identity_SetUserRoleRegion");
		}
	}
}
