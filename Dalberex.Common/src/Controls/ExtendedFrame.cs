/*
 * Stores shadow settings on a Frame as bindable properties, so XAML, styles and bindings can set
 * them. Each CLR property reads and writes its value through GetValue and SetValue against a
 * static BindableProperty, and that property supplies the default when no value was set. The class
 * draws nothing itself; it only carries the values.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed class ExtendedFrame : Frame
    {
        public bool HasExtendedShadow
        {
            // The cast relies on the property having been created with typeof(bool), so the stored
            // value matches.
            get => (bool)GetValue(HasExtendedShadowProperty);
            set => SetValue(HasExtendedShadowProperty, value);
        }

        public bool HasDropShadow
        {
            get => (bool)GetValue(HasDropShadowProperty);
            set => SetValue(HasDropShadowProperty, value);
        }

        public Color DropShadowColor
        {
            get => (Color)GetValue(DropShadowColorProperty);
            set => SetValue(DropShadowColorProperty, value);
        }

        public double ShadowRadius
        {
            get => (double)GetValue(ShadowRadiusProperty);
            set => SetValue(ShadowRadiusProperty, value);
        }

        public double ShadowRadiusDroid
        {
            get => (double)GetValue(ShadowRadiusDroidProperty);
            set => SetValue(ShadowRadiusDroidProperty, value);
        }

        public double ShadowElevationDroid
        {
            get => (double)GetValue(ShadowElevationDroidProperty);
            set => SetValue(ShadowElevationDroidProperty, value);
        }

        /// <summary>
        /// Both flags default to false, so an unset frame reports neither an extended nor a drop
        /// shadow.
        /// </summary>
        public static readonly BindableProperty HasExtendedShadowProperty =
            BindableProperty.Create(nameof(HasExtendedShadow), typeof(bool), typeof(ExtendedFrame), false);

        public static readonly BindableProperty HasDropShadowProperty =
            BindableProperty.Create(nameof(HasDropShadow), typeof(bool), typeof(ExtendedFrame), false);

        /// <summary>
        /// Static initializers run in text order, so this field must stay above
        /// DropShadowColorProperty; if it were moved below, Create would receive an unset Color as
        /// the default.
        /// </summary>
        private static readonly Color _defaultShadowColor = Color.LightGray;

        public static readonly BindableProperty DropShadowColorProperty =
            BindableProperty.Create(nameof(DropShadowColor), typeof(Color), typeof(ExtendedFrame), _defaultShadowColor);

        /// <summary>
        /// An unset instance reads 10 here, while the two Droid-suffixed properties default to 15.
        /// </summary>
        public static readonly BindableProperty ShadowRadiusProperty =
            BindableProperty.Create(nameof(ShadowRadius), typeof(double), typeof(ExtendedFrame), 10d);

        public static readonly BindableProperty ShadowRadiusDroidProperty =
            BindableProperty.Create(nameof(ShadowRadiusDroid), typeof(double), typeof(ExtendedFrame), 15d);

        public static readonly BindableProperty ShadowElevationDroidProperty =
            BindableProperty.Create(nameof(ShadowElevationDroid), typeof(double), typeof(ExtendedFrame), 15d);
    }
}
