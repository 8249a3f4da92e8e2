/*
 * Draws a segmented progress bar as a one-row grid with WizardSize equal columns, each holding a
 * BoxView that is BarHeight tall. All five bindable properties share OnChanged, which clears and
 * recreates every column and bar, so changing any of them redraws the whole bar. Segments whose
 * index is below CurrentIndex use ActiveBarColor, and the rest use InactiveBarColor.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class WizardProgress : Grid
    {
        public static readonly BindableProperty CurrentIndexProperty =
            BindableProperty.Create(nameof(CurrentIndex), typeof(int), typeof(WizardProgress), 0, propertyChanged: OnChanged);

        public static readonly BindableProperty WizardSizeProperty =
            BindableProperty.Create(nameof(WizardSize), typeof(int), typeof(WizardProgress), 0, propertyChanged: OnChanged);

        public static readonly BindableProperty BarHeightProperty =
            BindableProperty.Create(nameof(BarHeight), typeof(double), typeof(WizardProgress), 4d, propertyChanged: OnChanged);

        public static readonly BindableProperty InactiveBarColorProperty =
            BindableProperty.Create(nameof(InactiveBarColor), typeof(Color), typeof(WizardProgress), Color.LightGray, propertyChanged: OnChanged);

        public static readonly BindableProperty ActiveBarColorProperty =
            BindableProperty.Create(nameof(ActiveBarColor), typeof(Color), typeof(WizardProgress), Color.FromHex("#3D2C8D"), propertyChanged: OnChanged);

        public WizardProgress()
        {
            // Leaves a 4-unit gap between neighbouring segments.
            ColumnSpacing = 4;
        }

        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        public int WizardSize
        {
            get => (int)GetValue(WizardSizeProperty);
            set => SetValue(WizardSizeProperty, value);
        }

        public double BarHeight
        {
            get => (double)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        public Color InactiveBarColor
        {
            get => (Color)GetValue(InactiveBarColorProperty);
            set => SetValue(InactiveBarColorProperty, value);
        }

        public Color ActiveBarColor
        {
            get => (Color)GetValue(ActiveBarColorProperty);
            set => SetValue(ActiveBarColorProperty, value);
        }

        /// <summary>
        /// Example: WizardSize 4 and CurrentIndex 2 give two active bars and then two inactive
        /// ones. A CurrentIndex of WizardSize or more makes every bar active. Because WizardSize
        /// defaults to 0, nothing is drawn until it is set, and a zero or negative size leaves the
        /// grid empty.
        /// </summary>
        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progress = (WizardProgress)bindable;
            progress.Children.Clear();
            progress.ColumnDefinitions.Clear();
            for (var step = 0; step < progress.WizardSize; step++)
            {
                // A default ColumnDefinition has star width, so the segments share the width
                // equally.
                progress.ColumnDefinitions.Add(new ColumnDefinition());
                progress.Children.Add(new BoxView
                {
                    HeightRequest = progress.BarHeight,
                    Color = step < progress.CurrentIndex ? progress.ActiveBarColor : progress.InactiveBarColor
                }, step, 0);
            }
        }
    }
}
