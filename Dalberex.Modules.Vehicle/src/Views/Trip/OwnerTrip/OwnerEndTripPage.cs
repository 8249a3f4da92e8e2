/*
 * Forces a full garbage collection whenever the owner end-trip page disappears.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;
  public partial class OwnerEndTripPage : ContentPage
  {
    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Runs only after the base disappearance handling has finished.
      System.GC.Collect();
    }
  }
}
