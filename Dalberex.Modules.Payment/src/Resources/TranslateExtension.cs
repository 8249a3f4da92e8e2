/*
 * Translates its Text key from the payment module's resources for the current UI culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// Null Text gives an empty string, and an unknown key returns the key unchanged.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) =>
            Text == null ? string.Empty : AppResource.ResourceManager.GetString(Text, CultureInfo.CurrentUICulture) ?? Text;
    }
}
