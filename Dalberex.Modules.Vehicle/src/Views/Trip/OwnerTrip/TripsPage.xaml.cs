/*
 * On its first appearance with a TripsPageViewModel bound, the page runs that view model's
 * tab-change command with "-1"; later appearances do only the base handling.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class TripsPage : Core.FE.XAM.Pages.TabbedContentPage
    {
        bool _firstInitialize = true;
        public TripsPage()
        {
            InitializeComponent();
        }
            
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag is cleared only after the command runs, so a page not yet bound to this
            // view model will still try again on a later appearance.
            if(BindingContext is TripsPageViewModel viewModel && _firstInitialize)
            {
                viewModel.ChangeSelectedTabCommand.Execute("-1");
                _firstInitialize = false;
            }
        }
    }
}
