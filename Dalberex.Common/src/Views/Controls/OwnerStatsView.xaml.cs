/*
 * Exposes an owner's trip count, rating and response time as bindable properties, so a compiled
 * XAML layout can show values bound from outside; the view only stores them.
 */
using Dalberex.Common.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerStatsView : ContentView
    {
        /// <summary>
        /// OneWay by default: values flow from the binding source into the view and are not pushed
        /// back.
        /// </summary>
        public static readonly BindableProperty NumOfTripsProperty =
      BindableProperty.Create(nameof(NumOfTrips), typeof(int), typeof(OwnerStatsView),
          defaultValue: default, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(float), typeof(OwnerStatsView),
            defaultValue: default(float), defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ResponseTimeProperty =
            BindableProperty.Create(nameof(ResponseTime), typeof(int), typeof(OwnerStatsView),
            defaultValue: default(int), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Each wrapper reads and writes through its BindableProperty, so bindings and code see one
        /// shared value.
        /// </summary>
        public int NumOfTrips
        {
            get => (int)GetValue(NumOfTripsProperty);
            set => SetValue(NumOfTripsProperty, value);
        }

        public float Rating
        {
            get => (float)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public int ResponseTime
        {
            get => (int)GetValue(ResponseTimeProperty);
            set => SetValue(ResponseTimeProperty, value);
        }

        public OwnerStatsView()
        {
            // Builds the child controls declared in the matching XAML.
            InitializeComponent();
        }
    }
}
