/*
 * Code-behind for a XAML-defined Xamarin.Forms page that only loads its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip {
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CarDropOffSuccessfulPage : ContentPage {
    public CarDropOffSuccessfulPage() {
      // Builds the XAML-declared elements; named elements stay null until this runs.
      InitializeComponent();
    }
  }
}
