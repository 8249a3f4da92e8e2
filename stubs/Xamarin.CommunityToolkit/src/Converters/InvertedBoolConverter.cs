// Stand-in for Xamarin.CommunityToolkit 1.x: InvertedBoolConverter, also usable as a XAML markup extension.
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter, IMarkupExtension<IValueConverter>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;

        private static bool Invert(object value)
        {
            if (value is bool flag)
            {
                return !flag;
            }

            throw new ArgumentException("Value is not a valid boolean", nameof(value));
        }
    }
}
