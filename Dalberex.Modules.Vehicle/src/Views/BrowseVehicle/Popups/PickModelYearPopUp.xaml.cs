/*
 * Loads the popup's XAML and, once the StartYear or EndYear control gains focus, switches off that
 * control's ApplyLimits flag.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public sealed partial class PickModelYearPopUp : PickModelYearPopUpBase
  {
    public PickModelYearPopUp() { InitializeComponent(); }

    void StartYear_Focused(object sender, FocusEventArgs e) {
      // The flag is cleared only if the control still reports focus when the event runs.
      if (StartYear.IsFocused) {
        StartYear.ApplyLimits = false;
      }
    }

    void EndYear_Focused(object sender, FocusEventArgs e) {
      if (EndYear.IsFocused) {
        EndYear.ApplyLimits = false;
      }
    }
  }
}
