// Stand-in for Xamarin.CommunityToolkit 1.x: RangeSlider; the lower and upper values bind both ways, nothing is drawn.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Every value is stored exactly as set; unlike the toolkit's RangeSlider, which keeps
    /// LowerValue at or below UpperValue, holds both within MinimumValue and MaximumValue and snaps
    /// them to StepValue, nothing here is clamped or rounded, so a LowerValue of 0.8 with an
    /// UpperValue of 0.2 stays as given.
    /// </summary>
    public class RangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumValueProperty = Create(nameof(MinimumValue), typeof(double), 0d);

        public static readonly BindableProperty MaximumValueProperty = Create(nameof(MaximumValue), typeof(double), 1d);

        public static readonly BindableProperty LowerValueProperty = Create(nameof(LowerValue), typeof(double), 0d, BindingMode.TwoWay);

        public static readonly BindableProperty UpperValueProperty = Create(nameof(UpperValue), typeof(double), 1d, BindingMode.TwoWay);

        public static readonly BindableProperty StepValueProperty = Create(nameof(StepValue), typeof(double), 0d);

        public static readonly BindableProperty LowerThumbColorProperty = Create(nameof(LowerThumbColor), typeof(Color), Color.Default);

        public static readonly BindableProperty UpperThumbColorProperty = Create(nameof(UpperThumbColor), typeof(Color), Color.Default);

        public static readonly BindableProperty LowerThumbSizeProperty = Create(nameof(LowerThumbSize), typeof(double), -1d);

        public static readonly BindableProperty UpperThumbSizeProperty = Create(nameof(UpperThumbSize), typeof(double), -1d);

        public static readonly BindableProperty LowerThumbRadiusProperty = Create(nameof(LowerThumbRadius), typeof(double), -1d);

        public static readonly BindableProperty UpperThumbRadiusProperty = Create(nameof(UpperThumbRadius), typeof(double), -1d);

        public static readonly BindableProperty TrackColorProperty = Create(nameof(TrackColor), typeof(Color), Color.Default);

        public static readonly BindableProperty TrackHighlightColorProperty = Create(nameof(TrackHighlightColor), typeof(Color), Color.Default);

        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public Color LowerThumbColor
        {
            get => (Color)GetValue(LowerThumbColorProperty);
            set => SetValue(LowerThumbColorProperty, value);
        }

        public Color UpperThumbColor
        {
            get => (Color)GetValue(UpperThumbColorProperty);
            set => SetValue(UpperThumbColorProperty, value);
        }

        public double LowerThumbSize
        {
            get => (double)GetValue(LowerThumbSizeProperty);
            set => SetValue(LowerThumbSizeProperty, value);
        }

        public double UpperThumbSize
        {
            get => (double)GetValue(UpperThumbSizeProperty);
            set => SetValue(UpperThumbSizeProperty, value);
        }

        public double LowerThumbRadius
        {
            get => (double)GetValue(LowerThumbRadiusProperty);
            set => SetValue(LowerThumbRadiusProperty, value);
        }

        public double UpperThumbRadius
        {
            get => (double)GetValue(UpperThumbRadiusProperty);
            set => SetValue(UpperThumbRadiusProperty, value);
        }

        public Color TrackColor
        {
            get => (Color)GetValue(TrackColorProperty);
            set => SetValue(TrackColorProperty, value);
        }

        public Color TrackHighlightColor
        {
            get => (Color)GetValue(TrackHighlightColorProperty);
            set => SetValue(TrackHighlightColorProperty, value);
        }

        private static BindableProperty Create(string name, System.Type type, object defaultValue, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, type, typeof(RangeSlider), defaultValue, mode);
    }
}
