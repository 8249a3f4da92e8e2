/*
 * XAML markup extension that looks up Text in AppResource for AppResource.Culture, returning the
 * key itself when no entry exists and null when Text is null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.FE.XAM.Resources
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) =>
            Text == null ? null : AppResource.ResourceManager.GetString(Text, AppResource.Culture) ?? Text;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
