// Stand-in for Xamarin.Forms.PancakeView 2.3: Border and DropShadow settings and their XAML markup extensions.
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    public class Border : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Border), Color.Default);

        public static readonly BindableProperty ThicknessProperty =
            BindableProperty.Create(nameof(Thickness), typeof(int), typeof(Border), 0);

        public static readonly BindableProperty DashPatternProperty =
            BindableProperty.Create(nameof(DashPattern), typeof(DashPattern), typeof(Border));

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public int Thickness
        {
            get => (int)GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }

        public DashPattern DashPattern
        {
            get => (DashPattern)GetValue(DashPatternProperty);
            set => SetValue(DashPatternProperty, value);
        }
    }

    [TypeConverter(typeof(DashPatternTypeConverter))]
    public class DashPattern
    {
        public DashPattern(params int[] pattern)
        {
            Pattern = pattern;
        }

        public int[] Pattern { get; }
    }

    public class DashPatternTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            new DashPattern(value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => int.Parse(part, CultureInfo.InvariantCulture))
                .ToArray());
    }

    public class DropShadow : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(DropShadow), Color.Black);

        public static readonly BindableProperty OpacityProperty =
            BindableProperty.Create(nameof(Opacity), typeof(float), typeof(DropShadow), 0.4f);

        public static readonly BindableProperty BlurRadiusProperty =
            BindableProperty.Create(nameof(BlurRadius), typeof(float), typeof(DropShadow), 10f);

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(Point), typeof(DropShadow), new Point(0, 0));

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public float Opacity
        {
            get => (float)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public float BlurRadius
        {
            get => (float)GetValue(BlurRadiusProperty);
            set => SetValue(BlurRadiusProperty, value);
        }

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public class BorderMarkupExtension : IMarkupExtension<Border>
    {
        public Color Color { get; set; } = Color.Default;

        public int Thickness { get; set; }

        public DashPattern DashPattern { get; set; }

        public Border ProvideValue(IServiceProvider serviceProvider) =>
            new Border { Color = Color, Thickness = Thickness, DashPattern = DashPattern };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class BorderExtension : BorderMarkupExtension
    {
    }

    public class ShadowMarkupExtension : IMarkupExtension<DropShadow>
    {
        public Color Color { get; set; } = Color.Black;

        public float Opacity { get; set; } = 0.4f;

        public float BlurRadius { get; set; } = 10f;

        public Point Offset { get; set; }

        public DropShadow ProvideValue(IServiceProvider serviceProvider) =>
            new DropShadow { Color = Color, Opacity = Opacity, BlurRadius = BlurRadius, Offset = Offset };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class ShadowExtension : ShadowMarkupExtension
    {
    }
}
