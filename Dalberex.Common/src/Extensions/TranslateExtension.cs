/*
 * Prepends an optional Prefix to a translation from Resources.TranslateExtension; a literal
 * backslash-n in Prefix becomes a newline, so Prefix "Total:\n" with a null Key yields "Total:"
 * followed by a newline.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Extensions
{
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string Prefix { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) =>
            (Prefix?.Replace("\\n", "\n") ?? string.Empty) + new Resources.TranslateExtension { Text = Key }.ProvideValue(serviceProvider);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
