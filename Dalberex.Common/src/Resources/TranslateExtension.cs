/*
 * Translates Text through AppResource for AppResource.Culture, falling back to the key itself,
 * then optionally passes it to StringFormat as {0}: StringFormat "{0}:" with translation "Name"
 * gives "Name:".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // Returns an empty string rather than null, unlike the core extension.
                return string.Empty;
            }

            var translation = AppResource.ResourceManager.GetString(Text, AppResource.Culture) ?? Text;

            return StringFormat == null ? translation : string.Format(StringFormat, translation);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
