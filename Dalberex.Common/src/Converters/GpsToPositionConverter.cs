/*
 * Turns a Gps value into a map Position for one-way bindings. Anything that is not a valid Gps,
 * including null, becomes the 0,0 coordinate rather than null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Dalberex.Common.Models.Address;
using Xamarin.Forms;
using Position = Xamarin.Forms.Maps.Position;

namespace Dalberex.Common.Converters
{
    public class GpsToPositionConverter : IValueConverter
    {
        [return: NotNull]
        public object Convert([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter, [AllowNull] CultureInfo culture)
        {

            // Latitude and Longitude are unwrapped with .Value only after IsValid passes.
            if (value is Gps gps && gps.IsValid)
                return new Position(gps.Latitude.Value, gps.Longitude.Value);

            return new Position(0, 0);
        }

        [DoesNotReturn]
        public object ConvertBack([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter, [AllowNull] CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
