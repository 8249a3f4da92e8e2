/*
 * Shows a tier's requirements as a Xamarin.Forms content view with three integer bindable
 * properties: trip count, rejection count and trip-day count. Callers or bindings set them, and
 * values are stored through GetValue and SetValue so bindings see the changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class TierRequirementsView : ContentView
    {
        public static readonly BindableProperty NumOfTripsProperty = BindableProperty.Create("NumOfTrips", typeof(int), typeof(OwnerStatsView));
        public static readonly BindableProperty NumOfRejectionsProperty = BindableProperty.Create("NumOfRejections", typeof(int), typeof(OwnerStatsView));
        /// <summary>
        /// Starts at 0 until a caller or binding supplies a value.
        /// </summary>
        public static readonly BindableProperty NumOfTripDaysProperty = BindableProperty.Create("NumOfTripDays", typeof(int), typeof(OwnerStatsView), 0);

        public int NumOfTrips
        {
            // Unboxes the stored object, so only int values fit here.
            get => (int)GetValue(NumOfTripsProperty);
            set => SetValue(NumOfTripsProperty, value);
        }

        public int NumOfRejections
        {
            get => (int)GetValue(NumOfRejectionsProperty);
            set => SetValue(NumOfRejectionsProperty, value);
        }

        public int NumOfTripDays
        {
            get => (int)GetValue(NumOfTripDaysProperty);
            set => SetValue(NumOfTripDaysProperty, value);
        }

        public TierRequirementsView()
        {
            // Builds the compiled XAML layout before the view is used.
            InitializeComponent();
        }
    }
}
