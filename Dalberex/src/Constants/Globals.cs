/*
 * Holds app-wide UI constants (icon names, colours, a field margin) and localized title strings
 * taken from the app resources.
 */
using Xamarin.Forms;

namespace Dalberex
{
    public static class Globals
    {
        public static readonly string BackIcon = "arrow_left_red.png";
        public static readonly string LogoIcon = "dalberex_logo_intro";
        public static readonly Color GrayLightColor = Color.LightGray;
        public static readonly Color SecondaryColor = Color.FromHex("#231F20");
        public static readonly Thickness FieldInputMarginBoth16 = new Thickness(16, 0);
    }

    public static class Localizations
    {
        /// <summary>
        /// Each getter reads the resource on every access instead of caching it.
        /// </summary>
        public static string InsuranceTitle => Resources.AppResource.insurancePolicy;
        /// <summary>
        /// Title and header both read insurancePolicy, so they always show the same text.
        /// </summary>
        public static string InsuranceHeader => Resources.AppResource.insurancePolicy;
        public static string TermsAndConditionsTitle => Resources.AppResource.termsAndConditions;
    }
}
