/*
 * Value converters and markup helpers for XAML bindings. Most are one-way and throw
 * NotSupportedException from ConvertBack. The emptiness converters share HasContent. The
 * formatting converters build a composite format string from the parameter and pass the result
 * through ConvertToCurrentCulture. The image converters resolve models, codes or URLs through
 * ImageManager, using a size bucket taken from the parameter and a placeholder that subclasses may
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Core.FE.XAM.Models.Image;

namespace Core.FE.XAM.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything other than a true bool, null included, converts to true; ConvertBack applies
        /// the same negation, so two-way bindings round-trip.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool flag && flag);
    }

    public class ReverseBoolConverter : InverseBoolConverter, IMarkupExtension
    {
        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension instead of a
        /// static resource.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }

    public class ItemToListConverter : IValueConverter
    {
        /// <summary>
        /// Wraps one item in a one-element array for list-typed targets; null stays null rather
        /// than becoming an empty array.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null ? null : new[] { value };

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotNullOrEmptyBoolConverter : IValueConverter
    {
        /// <summary>
        /// Strings count only with non-whitespace text, collections use Count, other sequences are
        /// probed with one MoveNext, and any other non-null value counts as content.
        /// </summary>
        internal static bool HasContent(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return !string.IsNullOrWhiteSpace(text);
                case ICollection collection:
                    return collection.Count > 0;
                case IEnumerable enumerable:
                    // Only the first element is requested, so a lazy sequence is not enumerated in
                    // full.
                    return enumerable.GetEnumerator().MoveNext();
                default:
                    return true;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => HasContent(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotNullOrEmptyConverter : IsNotNullOrEmptyBoolConverter
    {
    }

    public class IsNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !IsNotNullOrEmptyBoolConverter.HasContent(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class EqualToIntegerConverter : IValueConverter
    {
        /// <summary>
        /// The parameter is parsed as an invariant integer and the value goes through
        /// Convert.ToInt32, which rounds, so value 2.6 with parameter "3" gives true; null on
        /// either side gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value != null && parameter != null
            && int.TryParse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out int expected)
            && System.Convert.ToInt32(value, CultureInfo.InvariantCulture) == expected;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class DateTimeFormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-blank strings are parsed through DateTimeHandler; other values, DateTime
            // included, pass through unchanged.
            object date = value is string text && !string.IsNullOrWhiteSpace(text) ? new DateTimeHandler(text).Date : value;
            // Null and default(DateTime) both give null, so an unset date displays nothing.
            if (date == null || date is DateTime dateTime && dateTime == default)
            {
                return null;
            }

            string format = parameter as string ?? "{0}";
            // A leading {} is the XAML escape for literal braces, so it is stripped before
            // formatting.
            if (format.StartsWith("{}"))
            {
                format = format.Substring(2);
            }

            // A parameter without a {0 placeholder is treated as a bare format, so dd/MM/yyyy
            // becomes {0:dd/MM/yyyy}, while {0:d} is used as given.
            return string.Format(CultureInfo.CurrentCulture, format.Contains("{0") ? format : "{0:" + format + "}", date).ConvertToCurrentCulture();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NumberFormatterConverter : IValueConverter
    {
        /// <summary>
        /// The parameter must be a full composite format such as {0:N2}; a bare N2 would be output
        /// literally.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value == null ? null : string.Format(CultureInfo.CurrentCulture, parameter as string ?? "{0}", value).ConvertToCurrentCulture();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class MultiValueFormatterConverter : IMultiValueConverter
    {
        /// <summary>
        /// Without a parameter, one placeholder per value is joined with spaces, so three values
        /// give {0} {1} {2}.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values == null ? null : string.Format(CultureInfo.CurrentCulture, parameter as string ?? string.Join(" ", values.Select((_, index) => "{" + index + "}")), values).ConvertToCurrentCulture();

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class ImageConverter : IValueConverter
    {
        protected virtual string Placeholder => null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSize size = Size(parameter);
            switch (value)
            {
                case Image image:
                    return ImageManager.GetImageSource(image, Placeholder, size);
                case string codeOrUrl:
                    return ImageManager.GetImageSource(codeOrUrl, Placeholder, size);
                case ImageSource source:
                    return source;
                default:
                    // Any other value, null included, yields the placeholder file, or null when
                    // the subclass defines no placeholder.
                    return Placeholder == null ? null : ImageSource.FromFile(Placeholder);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        private static ImageSize Size(object parameter)
        {
            if (parameter is ImageSize size)
            {
                return size;
            }

            if (double.TryParse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out double dimension))
            {
                // Buckets a numeric parameter: 80 gives Small, 200 gives Medium and 450 gives
                // Large; a missing or non-numeric parameter gives Original.
                return dimension <= 100 ? ImageSize.Small : dimension <= 300 ? ImageSize.Medium : ImageSize.Large;
            }

            return ImageSize.Original;
        }
    }

    public class ProfileImageConverter : ImageConverter
    {
        protected override string Placeholder => "profile.png";
    }

    public class ImagePlaceholderConverter : ImageConverter
    {
        protected override string Placeholder => ImageManager.DefaultPlaceholder;
    }

    public class ObjectToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString();

        /// <summary>
        /// Returns the string itself, not a value of the original type.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public class FirstValidationErrorConverter : IValueConverter
    {
        /// <summary>
        /// Takes the first message of a string sequence; any other value gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as IEnumerable<string>)?.FirstOrDefault();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class BoolToColorConverter : IValueConverter, IMarkupExtension
    {
        public Color TrueObject { get; set; }

        public Color FalseObject { get; set; }

        /// <summary>
        /// Both null and false select FalseObject.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool flag && flag ? TrueObject : FalseObject;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
