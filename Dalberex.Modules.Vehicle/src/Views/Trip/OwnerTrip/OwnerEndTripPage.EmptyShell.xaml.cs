using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Dalberex.Modules.Vehicle.Models.Common.Constants;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class OwnerEndTripPage : ContentPage
    {
        
    }
}
