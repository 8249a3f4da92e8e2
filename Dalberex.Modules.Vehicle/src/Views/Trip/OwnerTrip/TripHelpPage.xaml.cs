/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds the layout declared in its
 * XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using Dalberex.Modules.Vehicle.Resources;
    using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
    using Xamarin.Forms.Xaml;

    public partial class TripHelpPage
    {
        #region Constructors
        public TripHelpPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
        #endregion
    }
}
