// Stand-in for Syncfusion.SfRangeSlider.XForms: SfRangeSlider with a single value that binds both ways; nothing is drawn.
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    /// <summary>
    /// No track or thumb is shown and the user can't change Value here; only code or a binding sets
    /// it, unlike Syncfusion's slider, which the user drags.
    /// </summary>
    public class SfRangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfRangeSlider), 0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfRangeSlider), 100d);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0d, BindingMode.TwoWay);

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public class Items
    {
    }
}
