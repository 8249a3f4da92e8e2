/*
 * Code-behind for a Xamarin.Forms page that adds nothing beyond loading its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectionReasonPage
    {
        public RejectionReasonPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
            
        }
    }
}
