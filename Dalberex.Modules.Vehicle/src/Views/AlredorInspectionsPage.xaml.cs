/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AlredorInspectionsPage : ContentPage
  {
    public AlredorInspectionsPage()
    {
      // Creates the elements declared in XAML; they don't exist before this call.
      InitializeComponent();
    }
  }
}
