// Stand-in for SkiaRate.Forms 0.5.2-pre: RatingView holds the rating value (two-way) and its look; nothing is drawn.
using Xamarin.Forms;

namespace SkiaRate
{
    public enum RatingType
    {
        Full,
        Half,
        Star
    }

    /// <summary>
    /// This stub draws nothing; the library renders the rating shapes with SkiaSharp.
    /// </summary>
    public class RatingView : ContentView
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(RatingView), 0d, BindingMode.TwoWay);

        public static readonly BindableProperty CountProperty =
            BindableProperty.Create(nameof(Count), typeof(int), typeof(RatingView), 5);

        public static readonly BindableProperty RatingTypeProperty =
            BindableProperty.Create(nameof(RatingType), typeof(RatingType), typeof(RatingView), RatingType.Full);

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(float), typeof(RatingView), 8f);

        public static readonly BindableProperty ColorOnProperty =
            BindableProperty.Create(nameof(ColorOn), typeof(Color), typeof(RatingView), Color.Default);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(RatingView), 0.1f);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        public RatingType RatingType
        {
            get => (RatingType)GetValue(RatingTypeProperty);
            set => SetValue(RatingTypeProperty, value);
        }

        public float Spacing
        {
            get => (float)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public Color ColorOn
        {
            get => (Color)GetValue(ColorOnProperty);
            set => SetValue(ColorOnProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public void Rate(double value)
        {
            if (!IsEnabled)
            {
                return;
            }

            value = System.Math.Max(0, System.Math.Min(Count, value));
            Value = RatingType == RatingType.Half ? System.Math.Ceiling(value * 2) / 2 : System.Math.Ceiling(value);
        }
    }
}
