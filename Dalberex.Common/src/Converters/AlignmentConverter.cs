/*
 * Maps a bound value to a Xamarin.Forms LayoutOptions for one-way XAML bindings. It does this by
 * matching the value's ToString text against the names of four expanding options.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace Dalberex.Common.Converters
{
    public class AlignmentConverter : IValueConverter
    {
        [return: NotNull]
        public object Convert([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter,
            [AllowNull] CultureInfo culture)
        {
            // A null value gives StartAndExpand, before ToString could be called on it.
            if (value is null)
            {
                return LayoutOptions.StartAndExpand;
            }

            var optionStr = value.ToString();

            // Matching is exact and case-sensitive against member names such as "CenterAndExpand".
            // Any other text, such as "Start" or "Center", falls to plain End, which does not
            // expand.
            return optionStr switch
            {
                nameof(LayoutOptions.EndAndExpand) => LayoutOptions.EndAndExpand,
                nameof(LayoutOptions.StartAndExpand) => LayoutOptions.StartAndExpand,
                nameof(LayoutOptions.CenterAndExpand) => LayoutOptions.CenterAndExpand,
                nameof(LayoutOptions.FillAndExpand) => LayoutOptions.FillAndExpand,
                _ => LayoutOptions.End
            };
        }

        /// <summary>
        /// Only one-way use is supported; converting back always throws NotImplementedException.
        /// </summary>
        [DoesNotReturn]
        public object ConvertBack([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter,
            [AllowNull] CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
