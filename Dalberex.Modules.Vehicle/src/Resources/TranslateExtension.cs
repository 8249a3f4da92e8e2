/*
 * Resolves a XAML markup key to a localized string from the AppResource resource set, looked up
 * for the current thread's culture. A missing Text yields an empty string, and an unknown key
 * falls back to the key itself. A found translation can be wrapped by StringFormat.
 */
using System;
using System.Resources;
using System.Threading;
using Dalberex.Modules.Vehicle.NativeServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Resources
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            var assembly = typeof(AppResource).Assembly;

            var resources = new ResourceManager("Dalberex.Modules.Vehicle.Resources.AppResource", assembly);

            var translation = resources.GetString(Text, Thread.CurrentThread.CurrentCulture);

            // Unknown keys show as "** Key **" when OSAppInfo.IsDebug is true, otherwise as the
            // bare key.
            if (translation == null)
                return OSAppInfo.IsDebug ? $"** {Text} **" : Text;

            if (StringFormat== null) return translation;

            // A StringFormat of "Name: {0}" with the translation "Car" gives "Name: Car".
            return string.Format(StringFormat,translation);

        }
    }
}
