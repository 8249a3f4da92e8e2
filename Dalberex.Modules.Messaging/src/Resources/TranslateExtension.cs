/*
 * Markup extension that looks up its Text key in the module's resources for the current UI
 * culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Messaging.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            // A missing entry falls back to the key itself, so untranslated keys show as raw text
            // instead of blank.
            var translation = AppResource.ResourceManager.GetString(Text, CultureInfo.CurrentUICulture) ?? Text;

            return StringFormat == null ? translation : string.Format(StringFormat, translation);
        }
    }
}
