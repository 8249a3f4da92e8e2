/*
 * Code-behind for a Xamarin.Forms page that runs its view model's ChangeSelectedTabCommand with
 * "-1" once, on the first appearance where an OwnerTripHistoryPageViewModel is bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerTripHistoryPage : ContentPage
    {
        private bool _firstInitialize = true;

        public OwnerTripHistoryPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is OwnerTripHistoryPageViewModel viewModel && _firstInitialize)
            {
                viewModel.ChangeSelectedTabCommand.Execute("-1");
                // Cleared only after the command runs, so if no view model is bound yet, a later
                // appearance still makes the call.
                _firstInitialize = false;
            }
        }
    }
}
