/*
 * XAML markup extensions that look up a text key in the terms or privacy-policy resources; each
 * subclass supplies the resource manager and the title used when no key is given.
 */
using System;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Resources.TermsResources
{
    /// <summary>
    /// ContentProperty lets XAML give the key as element content instead of a Text attribute.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public abstract class TermsTranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        protected abstract ResourceManager ResourceManager { get; }

        protected abstract string Title { get; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            // No Text yields the title; otherwise the key is looked up with the app resource
            // culture, and an unknown key yields the key itself, e.g. a missing "Intro" shows
            // "Intro".
            return Text == null ? Title : ResourceManager.GetString(Text, AppResource.Culture) ?? Text;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class PrivacyPolicyTranslateExtension : TermsTranslateExtension
    {
        protected override ResourceManager ResourceManager => PrivacyPolicy.ResourceManager;

        protected override string Title => AppResource.privacyPolicy;
    }

    public sealed class TermsAndConditionsTranslateExtension : TermsTranslateExtension
    {
        protected override ResourceManager ResourceManager => TermsAndConditions.ResourceManager;

        protected override string Title => AppResource.termsAndConditions;
    }
}
