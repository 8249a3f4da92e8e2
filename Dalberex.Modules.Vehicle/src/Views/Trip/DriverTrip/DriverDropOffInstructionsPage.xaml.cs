/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class DriverDropOffInstructionsPage : ContentPage
	{
		public DriverDropOffInstructionsPage ()
		{
			// Builds the XAML-defined controls; without it the page stays empty.
			InitializeComponent ();
		}
	}
}
