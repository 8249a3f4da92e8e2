/*
 * Extends the compiled XAML page with a static helper that hands its view model back typed as
 * object.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerStartTripPage : ContentPage
    {
        /// <summary>
        /// The conversion to object is implicit, so no explicit cast or runtime type check happens
        /// here.
        /// </summary>
        private static object AsObject(OwnerStartTripPageViewModel viewModel) => viewModel;
    }
}
