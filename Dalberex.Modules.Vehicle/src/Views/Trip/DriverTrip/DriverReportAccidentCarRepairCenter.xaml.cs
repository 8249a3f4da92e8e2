using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverReportAccidentCarRepairCenter : ContentPage
    {
        public DriverReportAccidentCarRepairCenter()
        {
            // Builds the compiled XAML; its bindings expect a
            // DriverReportAccidentCarRepairCenterViewModel context.
            InitializeComponent();
        }
    }
}
