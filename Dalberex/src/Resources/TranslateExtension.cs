/*
 * A XAML markup extension that looks Text up as a resource key in the current culture. Null Text
 * gives an empty string, and an unknown key gives the key itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : AppResource.ResourceManager.GetString(Text, AppResource.Culture) ?? Text;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
