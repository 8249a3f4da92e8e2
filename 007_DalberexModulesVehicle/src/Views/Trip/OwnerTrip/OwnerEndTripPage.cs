namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlFilePath("Views\\Trip\\OwnerTrip\\OwnerEndTripPage.xaml")]
  public partial class OwnerEndTripPage : ContentPage
  {
    public OwnerEndTripPage()
    {
      InitializeComponent();
    }
    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Forces a full, blocking garbage collection every time this page is hidden.
      System.GC.Collect();
    }
  }
}
