/*
 * Draws a horizontal bar whose filled share equals the Progress fraction. It does this by
 * splitting two star-sized columns declared in the XAML between an active and an inactive section.
 * Progress is clamped into 0 to 1, so both widths stay between 0 and 1.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ExpandableProgressBar : ContentView
    {
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        /// <summary>
        /// The coercion turns 1.4 into 1 and -0.2 into 0. Any value that is not a double becomes 0.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ExpandableProgressBar), 0.0, BindingMode.OneWay, coerceValue: (_, value) => (value is double d ? d.Clamp(0, 1) : 0.0));
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ExpandableProgressBar), Color.Transparent, BindingMode.OneWay);

        public ExpandableProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Column widths are recalculated only when Progress itself changes.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (string.Equals(propertyName, ProgressProperty.PropertyName))
            {
                // The star weights always sum to 1. For example, Progress 0.25 gives widths of
                // 0.25* and 0.75*, filling a quarter of the bar.
                ActiveSectionColumn.Width = new GridLength(Progress, GridUnitType.Star);
                InactiveSectionColumn.Width = new GridLength(1 - Progress, GridUnitType.Star);
            }
        }
    }
}
